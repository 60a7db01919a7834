// Stand-in for the engine's built-in components and assets the scripts touch: Camera, Canvas,
// CanvasGroup, AudioSource (volume and play state; no sound), ParticleSystem and its renderer,
// Material, Sprite, Texture2D, Animator (states per layer; builder-set state events sent by
// SendMessage) and GUI.Label (collected for the player's show command).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        static readonly Camera mainCamera = new Camera();
        /// <summary>
        /// Camera.main here is one fixed camera that is never null. In Unity, it is the first
        /// enabled camera tagged MainCamera, and it is null when there is none.
        /// </summary>
        public static Camera main { get { return mainCamera; } }
    }

    public sealed class Canvas : Behaviour
    {
        public int sortingOrder;
        public Camera worldCamera { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] float m_Volume = 1f;
        public bool playOnAwake = true;
        public bool isPlaying { get; private set; }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        /// <summary>
        /// No clip is needed and none ever ends, so isPlaying stays true until Stop or Pause. In
        /// Unity, Play without a clip does not set isPlaying, and a clip that is not looped clears
        /// it when it finishes. Stop and Pause are the same here, since there is no playback
        /// position to keep or rewind.
        /// </summary>
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
        public void Pause() { isPlaying = false; }
        public void UnPause() { isPlaying = true; }
        void Awake() { if (playOnAwake) Play(); }
    }

    public sealed class ParticleSystem : Component
    {
        public Color startColor;
    }

    public class Renderer : Component
    {
        public Material material;
    }

    public sealed class ParticleSystemRenderer : Renderer { }

    public class Material : Object
    {
        public Vector2 mainTextureOffset { get; set; }
        public Material(string name) { this.name = name; }
    }

    /// <summary>Blank placeholder art with its native size.</summary>
    public sealed class Sprite : Object
    {
        public Vector2 size = new Vector2(100, 100);
        public Sprite(string name) { this.name = name; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite(texture.name) { size = new Vector2(rect.width, rect.height) }; }
    }

    /// <summary>A blank placeholder texture: downloaded pictures are not decoded.</summary>
    public sealed class Texture2D : Object
    {
        public int width { get { return 100; } }
        public int height { get { return 100; } }
    }

    public sealed class Animator : Behaviour
    {
        [Serializable]
        public class StateEvent
        {
            public string state;
            public float time;
            public string method;
            public string argument;
        }

        [SerializeField] List<StateEvent> m_StateEvents = new List<StateEvent>();
        readonly Dictionary<int, string> states = new Dictionary<int, string>();
        readonly Dictionary<int, int> plays = new Dictionary<int, int>();

        /// <summary>What the builder would set on the state's clip: call a method after the state has played that long.</summary>
        public void AddStateEvent(string state, float time, string method, string argument = null)
        {
            m_StateEvents.Add(new StateEvent { state = state, time = time, method = method, argument = argument });
        }

        public string GetState(int layer = 0) { return states.TryGetValue(layer, out var s) ? s : null; }
        /// <summary>
        /// Counts from the highest layer that has been played, plus one, so it is 0 before any
        /// Play. In Unity it is the number of layers in the controller, whether played or not.
        /// </summary>
        public int layerCount { get { return states.Count == 0 ? 0 : states.Keys.Max() + 1; } }

        public void Play(string stateName, int layer = -1)
        {
            // A negative layer always means layer 0 here. Unity instead plays the first state that
            // has the given name on any layer.
            if (layer < 0) layer = 0;
            if (!gameObject.activeInHierarchy) { Debug.LogWarning("Animator is not playing: " + name + " is inactive"); return; }
            states[layer] = stateName;
            int play = plays[layer] = (plays.TryGetValue(layer, out var p) ? p : 0) + 1;
            foreach (var e in m_StateEvents)
            {
                if (e.state != stateName) continue;
                var ev = e;
                Host.After(e.time, () =>
                {
                    if (this != null && gameObject.activeInHierarchy && plays[layer] == play) gameObject.SendMessage(ev.method, ev.argument);
                });
            }
        }
    }

    public enum TextAnchor { UpperLeft }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
    }

    public class GUIStyle
    {
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
        public GUIStyleState normal { get; } = new GUIStyleState();
    }

    public class GUI
    {
        internal static StringBuilder drawn;

        public static void Label(Rect position, string text, GUIStyle style)
        {
            // Nothing is drawn and the style and position are ignored: the text is only recorded
            // while Draw is collecting. Outside Draw, a label is dropped.
            if (drawn != null) drawn.AppendLine("[gui] " + text);
        }

        /// <summary>Calls every active OnGUI and returns what it drew, as the screen would show it.</summary>
        public static string Draw()
        {
            drawn = new StringBuilder();
            foreach (var mb in Host.Behaviours.ToArray())
                if (mb.isActiveAndEnabled) Host.Call(mb, "OnGUI");
            var text = drawn.ToString();
            drawn = null;
            return text;
        }
    }
}

namespace UnityEngine
{
    /// <summary>Screen space is world space here (canvas scale 1, no rotation); rectangles have a centre pivot.</summary>
    public static class RectTransformUtility
    {
        public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) { return worldPoint; }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector3.Divide(new Vector3(screenPoint.x, screenPoint.y) - rect.position, rect.lossyScale);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var p);
            return System.Math.Abs(p.x) <= rect.sizeDelta.x / 2 && System.Math.Abs(p.y) <= rect.sizeDelta.y / 2;
        }
    }
}
