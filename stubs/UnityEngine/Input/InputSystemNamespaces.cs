// Stand-in for the UnityEngine.InputSystem.Controls and .UI types that src/ names in its using directives (no behaviour).
namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : MonoBehaviour
    {
    }
}
