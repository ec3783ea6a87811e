// Stand-in for UnityEngine's Font (a named font asset, nothing rendered): written from the callers in src/.
namespace UnityEngine
{
    public class Font : Object
    {
    }
}
