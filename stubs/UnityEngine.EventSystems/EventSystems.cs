// Stand-in for UnityEngine.EventSystems: the EventSystem (current, selected object), pointer event
// data and the handler interfaces. Plain: no input module; the host or a test builds the event data,
// selects the pressed object and calls the handlers, as the engine would. Written from the game's calls.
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
}
