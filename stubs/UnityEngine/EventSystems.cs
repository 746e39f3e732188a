// Stand-in for UnityEngine.EventSystems.UIBehaviour (Unity UI, not served here): the MonoBehaviour base of the UI types.
namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour { }
}
