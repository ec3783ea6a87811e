// Stand-in for TMPro's TMP_FontAsset (a font asset referenced by text components): written from the callers in src/.
using UnityEngine;

namespace TMPro
{
    public class TMP_FontAsset : ScriptableObject
    {
    }
}
