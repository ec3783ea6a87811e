// Stand-in for UnityEngine.AsyncOperation (a scene load or unload that completes in a later frame): written from the callers in src/.
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        public float progress { get; internal set; }

        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            isDone = true;
            progress = 1f;
        }
    }
}
