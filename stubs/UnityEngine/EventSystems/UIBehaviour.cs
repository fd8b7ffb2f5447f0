// Stand-in for Unity: UnityEngine.EventSystems.UIBehaviour (base of the UI components).
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;
    }
}
