// Stand-in for UnityEngine.EventSystems: the EventSystem (current, selected object), pointer event
// data, the handler interfaces and the EventTrigger. Plain: no input module; the host or a test builds the
// event data, selects the pressed object and calls the handlers, as the engine would. Written from the
// game's calls and the scene's triggers.
using System;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        /// <summary>The last EventSystem enabled.</summary>
        public static EventSystem current { get; private set; }

        public int pixelDragThreshold = 10;
        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>The host or a test selects the pressed object, as the input module does.</summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }

        void OnEnable() { current = this; }
        void OnDisable() { if (current == this) current = null; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 position;
        public Vector2 delta;
        public Vector2 pressPosition;
        public float clickTime;
        public bool dragging;
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>The pointer events an EventTrigger entry answers.</summary>
    public enum EventTriggerType { PointerClick, BeginDrag, Drag, EndDrag }

    /// <summary>The scene's entries (event and persistent calls, like a Button's onClick), raised with the event data; it
    /// handles only the events it has an entry for.</summary>
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }

        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }

        public Entry[] triggers = new Entry[0];

        /// <summary>Whether an entry answers the handler of this name ("OnDrag" for Drag).</summary>
        internal bool Handles(string handler) { return triggers.Any(e => "On" + e.eventID == handler); }

        internal void Raise(string handler, BaseEventData eventData)
        {
            foreach (Entry entry in triggers.Where(e => "On" + e.eventID == handler)) entry.callback.Invoke(eventData);
        }
    }
}
