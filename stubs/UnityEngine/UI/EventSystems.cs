// Stand-in for Unity's event system types (UnityEngine.EventSystems): the UI base class and the pointer data type.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour { }

    public class PointerEventData { }
}
