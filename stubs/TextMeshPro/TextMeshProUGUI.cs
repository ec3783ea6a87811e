// Stand-in for TMPro's TextMeshProUGUI (the UI text component; state only, nothing rendered): written from the callers in src/.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
