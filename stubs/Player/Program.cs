// The player: does the host's part that the engine would do on a phone. It registers the scene
// builders, boots Scene_Splash, and reads the user's commands from standard input, running one
// frame after each. Options: --server URL (the game server), --save DIR (persistentDataPath).
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Unlike a Unity player, which calls each behaviour's OnApplicationPause itself when the app loses
/// or regains focus, this player sends it only on the pause and resume commands, and only to
/// behaviours that are active and enabled.
/// </summary>
public static class Player
{
    static readonly string definedServer = Define.ServerUrl;

    public static int Main(string[] args)
    {
        string server = null, save = Path.Combine(Path.GetTempPath(), "hexa-save");
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server") server = args[i + 1];
            else if (args[i] == "--save") save = args[i + 1];
            else { Console.Error.WriteLine("usage: Player [--server URL] [--save DIR]"); return 1; }
        }
        Boot(save, server);
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            if (line.Trim() == "quit") break;
            if (line.Trim().Length > 0) Execute(line);
        }
        return 0;
    }

    /// <summary>Starts the game as the phone would: a fresh engine, the scene builders, Scene_Splash.</summary>
    public static void Boot(string saveDir, string serverUrl)
    {
        Host.Reset(saveDir);
        Define.ServerUrl = serverUrl != null ? serverUrl.TrimEnd('/') : definedServer;
        // Unlike a Unity build, which loads each scene from a saved scene file, every scene here
        // is a builder method registered under its scene name and run when that scene loads.
        Host.Scenes[Define.SCENE_SPLASH] = SplashBuilder.Build;
        Host.Scenes[Define.SCENE_MAIN] = MainBuilder.Build;
        Host.Scenes[Define.SCENE_GAME] = GameBuilder.Build;
        Host.Scenes[Define.SCENE_EDITOR] = EditorBuilder.Build;
        Host.LoadScene(Define.SCENE_SPLASH);
        Host.Frame();
    }

    /// <summary>Runs one command, then one frame (wait runs its frames); returns what show prints.</summary>
    public static string Execute(string line)
    {
        Host.Print("> " + line);
        string cmd = Token(line.Trim(), out var tail), arg = Token(tail, out var rest);
        rest = rest.Length == 0 ? null : rest.Trim('"');
        string shown = "";
        if (cmd == "wait")
        {
            Host.Wait(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture));
            return shown;
        }
        Host.Run(() =>
        {
            switch (cmd)
            {
                case "show": shown = Show(arg); break;
                case "tap": With(arg, go => Pointer.Tap(go)); break;
                case "drag": With(arg, go => With(rest, to => Pointer.Drag(go, to))); break;
                case "key": Input.Press(arg.ToLower() == "back" ? KeyCode.Escape : (KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
                case "type": With(arg, go => go.GetComponent<InputField>().Type(rest ?? "")); break;
                case "set": With(arg, go => Set(go, rest)); break;
                case "pause":
                case "resume":
                    foreach (var mb in Host.Behaviours.Where(b => b.isActiveAndEnabled).ToArray()) Host.Call(mb, "OnApplicationPause", cmd == "pause");
                    break;
                default: Host.Print("[player] unknown command " + cmd); break;
            }
        });
        Host.Out.Write(shown);
        Host.Frame();
        return shown;
    }

    /// <summary>The first word, or a "quoted" path with spaces, and what follows it.</summary>
    static string Token(string text, out string rest)
    {
        int end = text.StartsWith("\"") ? text.IndexOf('"', 1) : text.IndexOf(' ');
        if (end < 0) end = text.Length;
        var token = text.Substring(0, end).Trim('"');
        rest = text.Substring(Math.Min(text.Length, end + 1)).Trim();
        return token.Length == 0 ? null : token;
    }

    static void With(string path, Action<GameObject> action)
    {
        var go = path == null ? null : Find(path);
        if (go == null) Host.Print("[player] no active object " + path);
        else action(go);
    }

    static void Set(GameObject go, string value)
    {
        var slider = go.GetComponent<Slider>();
        if (slider != null) slider.value = float.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
        else go.GetComponent<Toggle>().isOn = value == "on" || value == "true";
    }

    /// <summary>An active object by name or a/b path; name[i] picks the i-th of that name.</summary>
    public static GameObject Find(string path)
    {
        GameObject current = null;
        foreach (var part in path.Split('/'))
        {
            string name = part;
            int index = 0, open = part.IndexOf('[');
            if (open > 0 && part.EndsWith("]"))
            {
                name = part.Substring(0, open);
                index = int.Parse(part.Substring(open + 1, part.Length - open - 2));
            }
            var found = current == null
                ? Roots().SelectMany(r => r.GetComponentsInChildren<Transform>()).Where(t => t.name == name)
                : current.transform.Cast<Transform>().Where(t => t.name == name && t.gameObject.activeInHierarchy);
            current = found.Skip(index).FirstOrDefault()?.gameObject;
            if (current == null) return null;
        }
        return current;
    }

    static GameObject[] Roots()
    {
        return Host.Objects.Where(go => go.transform.parent == null && go.activeInHierarchy).ToArray();
    }

    static string Show(string path)
    {
        var sb = new StringBuilder();
        var start = path == null ? Roots() : new[] { Find(path) }.Where(g => g != null).ToArray();
        foreach (var go in start) ShowTree(go, 0, sb);
        sb.Append(GUI.Draw());
        return sb.ToString();
    }

    static void ShowTree(GameObject go, int depth, StringBuilder sb)
    {
        sb.Append(' ', depth * 2).Append(go.name);
        foreach (var c in go.GetComponents<Component>()) sb.Append(Describe(c));
        sb.AppendLine();
        foreach (Transform child in go.transform)
            if (child.gameObject.activeInHierarchy) ShowTree(child.gameObject, depth + 1, sb);
    }

    static string Describe(Component c)
    {
        if (c is Text t) return " \"" + t.text.Replace("\n", "\\n") + "\"" + (t.color != Color.white ? " " + t.color : "");
        if (c is Image i) return (i.color != Color.white ? " " + i.color : "") + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.00") : "");
        if (c is Button b) return b.interactable ? " [button]" : " [button off]";
        if (c is Toggle tg) return tg.isOn ? " [x]" : " [ ]";
        if (c is Slider s) return " [slider " + s.value + "]";
        if (c is InputField f) return " [input \"" + f.text + "\"]";
        if (c is CanvasGroup g && g.alpha < 1) return " alpha " + g.alpha.ToString("0.00");
        if (c is Animator a) return string.Concat(Enumerable.Range(0, a.layerCount).Where(l => a.GetState(l) != null).Select(l => " <" + (l > 0 ? l + ": " : "") + a.GetState(l) + ">"));
        if (c is AudioSource au) return " volume " + au.volume.ToString("0.00");
        if (c is EventSystem e) return " drag threshold " + e.pixelDragThreshold;
        if (c is OffsetLoop o) return string.Format(" texture offset ({0:0.00}, {1:0.00})", o.material.mainTextureOffset.x, o.material.mainTextureOffset.y);
        return "";
    }
}
