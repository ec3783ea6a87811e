// Stand-in for UnityEngine's RuntimeAnimatorController and AnimatorControllerParameter (states with clips, declared parameters): written from the callers in src/.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only Bool is declared here, while Unity's enum also has Float (1), Int (3) and Trigger (9).
    /// </summary>
    public enum AnimatorControllerParameterType
    {
        Bool = 4
    }

    public class AnimatorControllerParameter
    {
        public string name { get; set; }

        public AnimatorControllerParameterType type { get; set; }

        public int nameHash => Animator.StringToHash(name);
    }

    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            public string name;
            public int layer;
            public AnimationClip clip;
        }

        private readonly List<State> states = new List<State>();
        private readonly List<AnimatorControllerParameter> parameterList = new List<AnimatorControllerParameter>();

        internal IReadOnlyList<AnimatorControllerParameter> parameters => parameterList;

        internal bool hasStates => states.Count > 0;

        // Host side (as the editor's AnimatorController.AddParameter): declares a parameter.
        public AnimatorControllerParameter AddParameter(string name, AnimatorControllerParameterType type)
        {
            AnimatorControllerParameter parameter = new AnimatorControllerParameter { name = name, type = type };
            parameterList.Add(parameter);
            return parameter;
        }

        // Host side: declares a state on a layer with the clip it plays; the first state of a layer is its default state.
        public void AddState(string stateName, AnimationClip clip = null, int layer = 0)
        {
            states.Add(new State { name = stateName, layer = layer, clip = clip });
        }

        internal State FindState(int hash, int layer)
        {
            foreach (State state in states)
            {
                if ((layer < 0 || state.layer == layer)
                    && (Animator.StringToHash(state.name) == hash || Animator.StringToHash(Animator.LayerName(state.layer) + "." + state.name) == hash))
                {
                    return state;
                }
            }
            return null;
        }

        internal State DefaultState(int layer)
        {
            foreach (State state in states)
            {
                if (state.layer == layer)
                {
                    return state;
                }
            }
            return null;
        }

        internal int layerCount
        {
            get
            {
                int count = 1;
                foreach (State state in states)
                {
                    if (state.layer + 1 > count)
                    {
                        count = state.layer + 1;
                    }
                }
                return count;
            }
        }

        internal AnimationClip FindClip(string clipName)
        {
            foreach (State state in states)
            {
                if (state.clip != null && state.clip.name == clipName)
                {
                    return state.clip;
                }
            }
            return null;
        }
    }
}
