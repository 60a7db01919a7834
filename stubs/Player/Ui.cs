// Builder helpers for the player's scenes and prefabs: what the editor would have saved in a
// scene file, made in code (objects, components, fields, persistent calls, animator events).
using UnityEngine;
using UnityEngine.UI;

static class Ui
{
    /// <summary>
    /// In Unity a GameObject made with new GameObject has a plain Transform, so the RectTransform
    /// cast below would throw there; this code relies on every object here carrying a
    /// RectTransform.
    /// </summary>
    public static GameObject Node(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        go.transform.localPosition = new Vector3(x, y, 0);
        ((RectTransform)go.transform).sizeDelta = new Vector2(w, h);
        go.SetActive(active);
        return go;
    }

    public static T Add<T>(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true) where T : Component
    {
        return Node(name, parent, x, y, w, h, active).AddComponent<T>();
    }

    public static Text Label(string name, Transform parent, string text = "", float x = 0, float y = 0, bool active = true)
    {
        var t = Add<Text>(name, parent, x, y, 200, 40, active);
        t.text = text;
        return t;
    }

    public static Image Img(string name, Transform parent, float x = 0, float y = 0, float w = 100, float h = 100, bool active = true)
    {
        var i = Add<Image>(name, parent, x, y, w, h, active);
        i.sprite = Art(name);
        return i;
    }

    /// <summary>A button with its click sound (a hidden button is silent) and a persistent call.</summary>
    public static Button Btn(string name, Transform parent, Object target, string method, object arg = null, float x = 0, float y = 0, bool active = true, bool sound = true)
    {
        var image = Img(name, parent, x, y, 160, 80, active);
        var b = image.gameObject.AddComponent<Button>();
        if (sound) b.gameObject.AddComponent<ButtonClickSound>();
        b.image = image;
        if (method != null) b.onClick.AddPersistentCall(target, method, arg);
        return b;
    }

    public static Slider Slide(string name, Transform parent, Object target, string method, float max, float y = 0)
    {
        var s = Add<Slider>(name, parent, 0, y, 300, 40);
        s.maxValue = max;
        s.wholeNumbers = true;
        s.onValueChanged.AddPersistentCall(target, method);
        return s;
    }

    public static Toggle Tgl(string name, Transform parent, Object target, string method, float x = 0, float y = 0)
    {
        var t = Add<Toggle>(name, parent, x, y, 60, 60);
        if (method != null) t.onValueChanged.AddPersistentCall(target, method);
        return t;
    }

    public static InputField Field(string name, Transform parent, Object target, string method, string text = "", float x = 0, float y = 0)
    {
        var f = Add<InputField>(name, parent, x, y, 160, 50);
        f.text = text;
        if (method != null) f.onEndEdit.AddPersistentCall(target, method);
        return f;
    }

    /// <summary>An animator whose given states call a method when they have played so long ("state@seconds=Method" or "...=Method(text)").</summary>
    public static Animator Anim(GameObject go, params string[] events)
    {
        var a = go.AddComponent<Animator>();
        foreach (var e in events)
        {
            int at = e.LastIndexOf('@'), eq = e.LastIndexOf('='), open = e.IndexOf('(', eq);
            string method = open < 0 ? e.Substring(eq + 1) : e.Substring(eq + 1, open - eq - 1);
            a.AddStateEvent(e.Substring(0, at), float.Parse(e.Substring(at + 1, eq - at - 1), System.Globalization.CultureInfo.InvariantCulture), method,
                open < 0 ? null : e.Substring(open + 1, e.Length - open - 2));
        }
        return a;
    }

    /// <summary>Blank placeholder art: the art files are not here.</summary>
    public static Sprite Art(string name) { return new Sprite(name); }

    public static GameObject Prefab(GameObject go) { return Host.MakePrefab(go); }
}
