// Stand-in for UnityEngine's AnimationClip (a named length, no curves): written from the callers in src/.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        // Unity computes length from the curves; here the host sets it as the clip's asset would.
        public float length { get; set; }
    }
}
