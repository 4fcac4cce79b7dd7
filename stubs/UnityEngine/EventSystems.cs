// Stand-in for the Unity engine's UnityEngine.EventSystems: the base of the UI components and the
// EventSystem object that a UI scene holds. No pointer or key input is routed; a run clicks a Button by
// invoking its onClick.
namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }
        void OnEnable() { if (current == null) current = this; }
        void OnDisable() { if (current == this) current = null; }
    }
}
