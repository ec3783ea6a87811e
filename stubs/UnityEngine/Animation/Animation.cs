// Stand-in for UnityEngine's legacy Animation component (plays its clip for the clip's length; no animation): written from the callers in src/.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        [SerializeField] private AnimationClip m_Animation;

        private float playStart = float.NegativeInfinity;

        public AnimationClip clip
        {
            get => m_Animation;
            set => m_Animation = value;
        }

        public bool Play()
        {
            if (m_Animation == null)
            {
                return false;
            }
            playStart = Time.time;
            return true;
        }
    }
}
