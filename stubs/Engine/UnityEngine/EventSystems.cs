// Stand-in for UnityEngine.EventSystems: pointer events and their handlers, EventTrigger entries,
// and the EventSystem. Pointer sends the player's pointer input to an object, as a raycast that
// hit it would: to the first object up its parent chain that handles the event.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public abstract class UIBehaviour : MonoBehaviour { }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is not kept, unlike Unity, where the event data refers to it for
        /// currentInputModule and selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public struct RaycastResult
    {
        public GameObject gameObject { get; set; }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
    }

    public abstract class BaseInputModule : UIBehaviour
    {
        /// <summary>
        /// Clears the simulated drag so Pointer.Drag stops moving and sends no pointer up. In
        /// Unity, the base DeactivateModule does nothing.
        /// </summary>
        public virtual void DeactivateModule() { Pointer.dragging = null; }
    }

    public class StandaloneInputModule : BaseInputModule { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; set; }
        public int pixelDragThreshold { get; set; } = 10;
        /// <summary>
        /// Any BaseInputModule on this object is returned here. Unity returns the module the
        /// EventSystem has made active.
        /// </summary>
        public BaseInputModule currentInputModule { get { return GetComponent<BaseInputModule>(); } }
        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }

    public enum EventTriggerType { PointerDown, PointerUp, PointerClick, Drag }

    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IDragHandler
    {
        [Serializable] public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        [SerializeField] List<Entry> m_Delegates = new List<Entry>();
        public List<Entry> triggers { get { return m_Delegates; } set { m_Delegates = value; } }

        void Execute(EventTriggerType id, BaseEventData data)
        {
            foreach (var e in m_Delegates.ToArray()) if (e.eventID == id) e.callback.Invoke(data);
        }

        public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public void OnDrag(PointerEventData eventData) { Execute(EventTriggerType.Drag, eventData); }
    }

    /// <summary>The player's pointer: down, drag, up and click on a named object, at its position. As on the
    /// screen, the topmost graphic there takes the touch: an overlay that covers the object gets it instead.</summary>
    public static class Pointer
    {
        internal static GameObject dragging;

        static GameObject Raycast(GameObject hit)
        {
            Vector2 p = hit.transform.position;
            GameObject top = null;
            var roots = Host.Objects.Where(g => g.transform.parent == null && g.activeInHierarchy).OrderBy(g => g.GetComponent<Canvas>()?.sortingOrder ?? 0);
            foreach (var g in roots.SelectMany(r => r.GetComponentsInChildren<UI.Graphic>()))
                if (g.enabled && g.raycastTarget && RectTransformUtility.RectangleContainsScreenPoint(g.rectTransform, p, null)) top = g.gameObject;
            if (top == null) return hit;
            for (var t = top.transform; t != null; t = t.parent) if (t.gameObject == hit) return top;
            Host.Print("[player] " + hit.name + " is covered by " + top.name);
            return top;
        }

        static PointerEventData Data(GameObject hit, Vector2 position)
        {
            return new PointerEventData(EventSystem.current) { position = position, pointerCurrentRaycast = new RaycastResult { gameObject = hit } };
        }

        static bool Send<T>(GameObject hit, Vector2 position, Action<T, PointerEventData> call) where T : class, IEventSystemHandler
        {
            for (var t = hit.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.GetComponents<T>();
                // An object whose handlers are all disabled still ends the search up the parents,
                // and then nothing is called. In Unity, disabled handlers do not count, so the
                // event goes on to a parent that handles it.
                if (handlers.Length == 0) continue;
                var data = Data(hit, position);
                foreach (var h in handlers.Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToArray()) Host.Guard(() => call(h, data));
                return true;
            }
            return false;
        }

        public static void Tap(GameObject hit)
        {
            Vector2 p = hit.transform.position;
            hit = Raycast(hit);
            Send<IPointerDownHandler>(hit, p, (h, d) => h.OnPointerDown(d));
            Send<IPointerUpHandler>(hit, p, (h, d) => h.OnPointerUp(d));
            Send<IPointerClickHandler>(hit, p, (h, d) => h.OnPointerClick(d));
        }

        /// <summary>Presses on the object and moves the pointer until the object's centre is over the target, then lets go there.</summary>
        public static void Drag(GameObject hit, GameObject target)
        {
            Vector2 start = hit.transform.position;
            var top = Raycast(hit);
            if (top != hit && !top.transform.IsChildOf(hit.transform)) { Send<IPointerDownHandler>(top, start, (h, d) => h.OnPointerDown(d)); return; }
            dragging = hit;
            Send<IPointerDownHandler>(hit, start, (h, d) => h.OnPointerDown(d));
            Vector2 grab = (Vector2)hit.transform.position - start;
            Vector2 end = (Vector2)target.transform.position - grab;
            for (int i = 1; i <= 4 && dragging == hit; i++)
            {
                Vector2 p = start + new Vector2((end.x - start.x) * i / 4f, (end.y - start.y) * i / 4f);
                Send<IDragHandler>(hit, p, (h, d) => h.OnDrag(d));
            }
            if (dragging == hit) Send<IPointerUpHandler>(hit, end, (h, d) => h.OnPointerUp(d));
            dragging = null;
        }
    }
}
