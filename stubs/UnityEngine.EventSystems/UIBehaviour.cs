// Stands in for UnityEngine.EventSystems.UIBehaviour, the base of the UI components.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        // The OnDisable message; BigNumAnimText overrides it through Text.
        protected virtual void OnDisable() { }
    }
}
