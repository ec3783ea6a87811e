// Stand-in for UnityEngine's small enums Space, SendMessageOptions and SystemLanguage: written from the callers in src/.
namespace UnityEngine
{
    public enum Space
    {
        World = 0,
        Self = 1
    }

    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        ChineseTraditional,
        English,
        French,
        German,
        Japanese,
        Korean,
        Portuguese,
        Spanish,
        Unknown
    }
}
