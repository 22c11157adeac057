// Stand-in for UnityEngine.EventSystems: the event system, pointer event data and the pointer handler interfaces.
namespace UnityEngine.EventSystems
{
    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>The base of the UI components.</summary>
    public class UIBehaviour : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public Vector2 position;
        public Vector2 delta;

        /// <summary>The object that took the press (its down handler, else its click handler).</summary>
        internal GameObject pointerPress;
        internal GameObject pointerDrag;
        internal bool eligibleForClick;
    }

    /// <summary>The scene's event system: EngineLoop's pointer commands reach the handlers through it.</summary>
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        private void OnEnable() { current = this; }

        private void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }

        /// <summary>True while the pointer is on a UI object (one under a Canvas).</summary>
        public bool IsPointerOverGameObject() { return EngineLoop.PointerOverUI(); }
        public bool IsPointerOverGameObject(int pointerId) { return EngineLoop.PointerOverUI(); }
    }
}
