// Stand-in for UnityEngine.EventSystems: the base of UI components, pointer enter/exit handlers and
// their event data. The host moves the pointer; nothing is ray-cast.
namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public interface IEventSystemHandler { }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

    public class BaseEventData { }

    public class PointerEventData : BaseEventData { }

    public class EventSystem : UIBehaviour
    {
        private static GameObject hovered;

        /// <summary>
        /// Moves the pointer onto target (or off everything with null): what it leaves, and each
        /// parent of it that the new target is not under, gets OnPointerExit; target and its parents
        /// that it was not over before get OnPointerEnter (active, enabled handlers only).
        /// </summary>
        public static void MovePointer(GameObject target)
        {
            var data = new PointerEventData();
            GameObject old = hovered;
            hovered = target;
            for (Transform t = old != null ? old.transform : null; t != null; t = t.parent)
            {
                if (target != null && target.transform.IsChildOf(t)) break;
                foreach (IPointerExitHandler h in t.GetComponents<IPointerExitHandler>()) if (((Behaviour)h).isActiveAndEnabled) h.OnPointerExit(data);
            }
            for (Transform t = target != null ? target.transform : null; t != null; t = t.parent)
            {
                if (old != null && old.transform.IsChildOf(t)) break;
                foreach (IPointerEnterHandler h in t.GetComponents<IPointerEnterHandler>()) if (((Behaviour)h).isActiveAndEnabled) h.OnPointerEnter(data);
            }
        }

        internal static void ResetPointer() { hovered = null; }
    }
}
