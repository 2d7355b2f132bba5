// Stand-in for UnityEngine.EventSystems: UIBehaviour (base of the UI components), the pointer
// handler interfaces and PointerEventData. There is no EventSystem: the host (or a test) calls
// the handlers directly with a PointerEventData whose position it sets (screen pixels).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
    }

    public interface IEventSystemHandler { }

    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }

    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }

    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }

    public class PointerEventData
    {
        public Vector2 position;

        public PointerEventData(Vector2 position) { this.position = position; }
    }
}
