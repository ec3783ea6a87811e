// Stand-in for UnityEngine.EventSystems' BaseEventData and PointerEventData (what a handler is passed): written from the callers in src/.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }

    public class PointerEventData : BaseEventData
    {
    }
}
