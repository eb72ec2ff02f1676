// Stand-in for UnityEngine.EventSystems.UIBehaviour (engine UI, not rebuilt): the base of the UI
// components, a plain MonoBehaviour here.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }
}
