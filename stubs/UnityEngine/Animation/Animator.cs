// Stand-in for UnityEngine's Animator, AnimatorStateInfo and AnimatorClipInfo (parameters, one current state a layer with advancing time, state behaviours; no animation): written from the callers in src/.
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
    /// <summary>
    /// Carries only the two hashes, the normalized time and the length. Unity's AnimatorStateInfo
    /// also holds tag, speed and loop data.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
        }

        public int shortNameHash { get; }

        public int fullPathHash { get; }

        public float normalizedTime { get; }

        public float length { get; }

        public bool IsName(string name)
        {
            int hash = Animator.StringToHash(name);
            return length > 0f && (hash == shortNameHash || hash == fullPathHash);
        }
    }

    /// <summary>
    /// Only the clip is carried here, while Unity's AnimatorClipInfo also reports the clip's
    /// weight.
    /// </summary>
    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip)
        {
            this.clip = clip;
        }

        public AnimationClip clip { get; }
    }

    public class Animator : Behaviour
    {
        private const float DefaultLength = 1f;
        private const int MaxCallbackChain = 64;

        private sealed class Layer
        {
            public bool hasState;
            public int shortHash;
            public int fullHash;
            public AnimationClip clip;
            public float length;
            public float time;
            public float transitionLeft;
            public readonly List<(bool enter, int shortHash, AnimatorStateInfo info)> pending = new List<(bool, int, AnimatorStateInfo)>();
        }

        private static readonly Dictionary<int, string> hashedNames = new Dictionary<int, string>();

        [SerializeField] private RuntimeAnimatorController m_Controller;

        private readonly Dictionary<int, float> values = new Dictionary<int, float>();
        private readonly List<Layer> layers = new List<Layer>();
        private readonly Dictionary<int, List<StateMachineBehaviour>> behaviours = new Dictionary<int, List<StateMachineBehaviour>>();

        public float speed { get; set; } = 1f;

        public RuntimeAnimatorController runtimeAnimatorController
        {
            get => m_Controller;
            set
            {
                m_Controller = value;
                ResetState();
            }
        }

        public AnimatorControllerParameter[] parameters
        {
            get
            {
                if (m_Controller == null)
                {
                    return new AnimatorControllerParameter[0];
                }
                return new List<AnimatorControllerParameter>(m_Controller.parameters).ToArray();
            }
        }

        // CRC-32 (polynomial 0xEDB88320) of the UTF-8 bytes: the same string always gives the same hash.
        public static int StringToHash(string name)
        {
            if (name == null)
            {
                return 0;
            }
            uint crc = 0xFFFFFFFFu;
            foreach (byte b in Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1u) != 0 ? (crc >> 1) ^ 0xEDB88320u : crc >> 1;
                }
            }
            int hash = unchecked((int)~crc);
            lock (hashedNames)
            {
                hashedNames[hash] = name;
            }
            return hash;
        }

        internal static string LayerName(int layer)
        {
            return layer == 0 ? "Base Layer" : "Layer " + layer;
        }

        /// <summary>
        /// Any name is stored here, declared or not, in one float table that every parameter type
        /// shares, so SetBool then GetFloat reads 1 or 0. Unity instead keeps each declared
        /// parameter's type and logs a warning for a name the controller lacks.
        /// </summary>
        public void SetFloat(string name, float value)
        {
            values[StringToHash(name)] = value;
        }

        public float GetFloat(string name)
        {
            return GetFloat(StringToHash(name));
        }

        public float GetFloat(int id)
        {
            return values.TryGetValue(id, out float value) ? value : 0f;
        }

        public void SetInteger(string name, int value)
        {
            values[StringToHash(name)] = value;
        }

        public void SetInteger(int id, int value)
        {
            values[id] = value;
        }

        public int GetInteger(string name)
        {
            return GetInteger(StringToHash(name));
        }

        public int GetInteger(int id)
        {
            return (int)GetFloat(id);
        }

        public void SetBool(string name, bool value)
        {
            SetBool(StringToHash(name), value);
        }

        public void SetBool(int id, bool value)
        {
            values[id] = value ? 1f : 0f;
        }

        public bool GetBool(string name)
        {
            return GetBool(StringToHash(name));
        }

        public bool GetBool(int id)
        {
            return GetFloat(id) != 0f;
        }

        /// <summary>
        /// A trigger here is only a bool set to true, and nothing in this stub ever consumes it, so
        /// it stays set until ResetTrigger. In Unity, a transition that uses a trigger resets it.
        /// </summary>
        public void SetTrigger(string name)
        {
            SetBool(StringToHash(name), true);
        }

        public void SetTrigger(int id)
        {
            SetBool(id, true);
        }

        public void ResetTrigger(string name)
        {
            SetBool(StringToHash(name), false);
        }

        public void ResetTrigger(int id)
        {
            SetBool(id, false);
        }

        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            GoTo(StringToHash(stateName), layer, normalizedTime, 0f, false);
        }

        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTimeOffset = float.NegativeInfinity)
        {
            GoTo(StringToHash(stateName), layer, normalizedTimeOffset, normalizedTransitionDuration, true);
        }

        public bool IsInTransition(int layerIndex)
        {
            return layerIndex >= 0 && layerIndex < layers.Count && layers[layerIndex].transitionLeft > 0f;
        }

        /// <summary>
        /// An out-of-range layer gives a default info here (length 0, so IsName is false) without
        /// the error Unity logs for an invalid layer index.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            EnterDefaultStates();
            if (layerIndex < 0 || layerIndex >= layers.Count || !layers[layerIndex].hasState)
            {
                return default;
            }
            return Info(layers[layerIndex]);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            EnterDefaultStates();
            if (layerIndex < 0 || layerIndex >= layers.Count || !layers[layerIndex].hasState || layers[layerIndex].clip == null)
            {
                return new AnimatorClipInfo[0];
            }
            return new[] { new AnimatorClipInfo(layers[layerIndex].clip) };
        }

        public void Rebind()
        {
            ResetState();
        }

        public void Update(float deltaTime)
        {
            Advance(deltaTime);
        }

        // Host side (not Unity API; Unity keeps these in the controller asset): adds a behaviour to a state of this animator.
        public void AddBehaviour(string stateName, StateMachineBehaviour behaviour)
        {
            int key = StringToHash(ShortName(stateName));
            if (!behaviours.TryGetValue(key, out List<StateMachineBehaviour> list))
            {
                list = new List<StateMachineBehaviour>();
                behaviours[key] = list;
            }
            list.Add(behaviour);
        }

        // One frame of the animator: pending Exit/Enter callbacks, then the states' time, then OnStateUpdate.
        internal void Advance(float deltaTime)
        {
            EnterDefaultStates();
            float step = deltaTime * speed;
            for (int i = 0; i < layers.Count; i++)
            {
                Layer layer = layers[i];
                bool enteredNow = DeliverPending(layer, i);
                if (!layer.hasState)
                {
                    continue;
                }
                layer.time += step;
                layer.transitionLeft = Mathf.Max(0f, layer.transitionLeft - step);
                if (!enteredNow)
                {
                    foreach (StateMachineBehaviour behaviour in BehavioursOf(layer.shortHash))
                    {
                        behaviour.OnStateUpdate(this, Info(layer), i);
                    }
                }
            }
        }

        private void Update()
        {
            Advance(Time.deltaTime);
        }

        private void OnDisable()
        {
            ResetState();
        }

        private void ResetState()
        {
            values.Clear();
            layers.Clear();
        }

        private void EnterDefaultStates()
        {
            if (m_Controller == null)
            {
                return;
            }
            int count = m_Controller.layerCount;
            for (int i = 0; i < count; i++)
            {
                RuntimeAnimatorController.State state = m_Controller.DefaultState(i);
                if (state != null && !GetLayer(i).hasState)
                {
                    GoTo(StringToHash(state.name), i, 0f, 0f, false);
                }
            }
        }

        private void GoTo(int hash, int layerIndex, float normalizedTime, float transition, bool crossFade)
        {
            RuntimeAnimatorController.State known = m_Controller != null ? m_Controller.FindState(hash, layerIndex) : null;
            // With no controller, or with one that has no states, this stub accepts any state name
            // and plays it on the given layer (layer 0 for -1). Unity would not play a state it
            // cannot find in a controller.
            if (known == null && m_Controller != null && m_Controller.hasStates)
            {
                Debug.LogWarning("Animator on " + name + ": state could not be found");
                return;
            }
            int index = known != null ? known.layer : Mathf.Max(layerIndex, 0);
            string shortName = known != null ? known.name : NameOf(hash);
            Layer layer = GetLayer(index);
            int shortHash = shortName != null ? StringToHash(shortName) : hash;
            if (layer.hasState && layer.shortHash == shortHash && float.IsNegativeInfinity(normalizedTime))
            {
                return;
            }
            AnimationClip clip = known != null ? known.clip : null;
            if (clip == null && shortName != null && m_Controller != null)
            {
                clip = m_Controller.FindClip(shortName);
            }
            float oldLength = layer.hasState ? layer.length : 0f;
            if (layer.hasState)
            {
                int last = layer.pending.Count - 1;
                if (last >= 0 && layer.pending[last].enter && layer.pending[last].shortHash == layer.shortHash)
                {
                    layer.pending.RemoveAt(last);
                }
                else
                {
                    layer.pending.Add((false, layer.shortHash, Info(layer)));
                }
            }
            layer.hasState = true;
            layer.shortHash = shortHash;
            layer.fullHash = shortName != null ? StringToHash(LayerName(index) + "." + shortName) : hash;
            layer.clip = clip;
            layer.length = clip != null && clip.length > 0f ? clip.length : DefaultLength;
            layer.time = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime * layer.length;
            layer.transitionLeft = crossFade ? transition * (oldLength > 0f ? oldLength : layer.length) : 0f;
            layer.pending.Add((true, shortHash, Info(layer)));
        }

        private bool DeliverPending(Layer layer, int index)
        {
            bool entered = false;
            int guard = 0;
            while (layer.pending.Count > 0 && guard++ < MaxCallbackChain)
            {
                (bool enter, int shortHash, AnimatorStateInfo info) = layer.pending[0];
                layer.pending.RemoveAt(0);
                foreach (StateMachineBehaviour behaviour in BehavioursOf(shortHash))
                {
                    if (enter)
                    {
                        behaviour.OnStateEnter(this, info, index);
                    }
                    else
                    {
                        behaviour.OnStateExit(this, info, index);
                    }
                }
                entered |= enter;
            }
            return entered;
        }

        private StateMachineBehaviour[] BehavioursOf(int shortHash)
        {
            return behaviours.TryGetValue(shortHash, out List<StateMachineBehaviour> list) ? list.ToArray() : new StateMachineBehaviour[0];
        }

        private Layer GetLayer(int index)
        {
            while (layers.Count <= index)
            {
                layers.Add(new Layer());
            }
            return layers[index];
        }

        private static AnimatorStateInfo Info(Layer layer)
        {
            return new AnimatorStateInfo(layer.shortHash, layer.fullHash, layer.time / layer.length, layer.length);
        }

        private static string NameOf(int hash)
        {
            string found;
            lock (hashedNames)
            {
                if (!hashedNames.TryGetValue(hash, out found))
                {
                    return null;
                }
            }
            return ShortName(found);
        }

        private static string ShortName(string stateName)
        {
            int dot = stateName.IndexOf('.');
            if (dot > 0)
            {
                string prefix = stateName.Substring(0, dot);
                if (prefix == "Base Layer" || prefix.StartsWith("Layer "))
                {
                    return stateName.Substring(dot + 1);
                }
            }
            return stateName;
        }
    }
}
