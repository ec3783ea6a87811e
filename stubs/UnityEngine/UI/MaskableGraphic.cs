// Stand-in for UnityEngine.UI's MaskableGraphic (a Graphic that masks may clip; no masking here): written from the callers in src/.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
