// Stand-in for UnityEngine.Animator: remembers the state played and its parameters. No clips are
// sampled; each state lasts one second of game time (scaled by speed), so normalizedTime runs from 0 past 1.

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's Animator with no clips and one layer, so the layer argument is ignored.
    /// Play starts a clock at Time.time, and normalizedTime is (Time.time - start) * speed over a
    /// one-second state: after 0.5 s at speed 2 it reads 1.0. Unlike Unity, there are no
    /// transitions: IsInTransition is always false, GetNextAnimatorStateInfo is always empty, and
    /// IsTag and loop are always false. Parameters are only stored and steer nothing, and a trigger
    /// stays set until ResetTrigger.
    /// </summary>
    public class Animator : Behaviour
    {
        private const float kStateLength = 1f;

        private PropertyTable<int, bool> m_Bools = new PropertyTable<int, bool>();
        private PropertyTable<int, float> m_Floats = new PropertyTable<int, float>();
        private PropertyTable<int, int> m_Ints = new PropertyTable<int, int>();
        private PropertyTable<int, bool> m_Triggers = new PropertyTable<int, bool>();

        private string m_StateName = "";
        private int m_StateHash;
        private float m_StateStartTime = float.NaN;
        private float m_StateStartNormalized;
        private bool m_Stopped;

        public float speed { get; set; } = 1f;
        public bool applyRootMotion { get; set; }
        public int layerCount => 1;
        public bool isInitialized => true;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public static int StringToHash(string name)
        {
            // FNV-1a: stable across runs.
            unchecked
            {
                uint h = 2166136261u;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619u; }
                return (int)h;
            }
        }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);

        public void Play(string stateName, int layer, float normalizedTime)
        {
            m_StateName = stateName ?? "";
            StartState(StringToHash(m_StateName), normalizedTime);
        }

        public void Play(int stateNameHash) => Play(stateNameHash, -1, float.NegativeInfinity);
        public void Play(int stateNameHash, int layer) => Play(stateNameHash, layer, float.NegativeInfinity);

        public void Play(int stateNameHash, int layer, float normalizedTime)
        {
            m_StateName = "";
            StartState(stateNameHash, normalizedTime);
        }

        /// <summary>
        /// Jumps straight to the state and ignores the duration, where Unity blends into it over
        /// that time.
        /// </summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) => Play(stateName);
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer) => Play(stateName, layer);

        private void StartState(int hash, float normalizedTime)
        {
            m_StateHash = hash;
            m_StateStartTime = Time.time;
            m_StateStartNormalized = float.IsNegativeInfinity(normalizedTime) ? 0f : normalizedTime;
            m_Stopped = false;
        }

        public void StopPlayback() { m_Stopped = true; }
        public void StartPlayback() { m_Stopped = false; }
        public void Rebind() { StartState(m_StateHash, 0f); }

        /// <summary>
        /// Moves the start time back by deltaTime, so normalizedTime gains deltaTime * speed. Unity
        /// instead evaluates the graph.
        /// </summary>
        public void Update(float deltaTime)
        {
            if (float.IsNaN(m_StateStartTime)) m_StateStartTime = Time.time;
            m_StateStartTime -= deltaTime;
        }

        private float NormalizedTime()
        {
            if (float.IsNaN(m_StateStartTime)) m_StateStartTime = Time.time;
            if (m_Stopped) return m_StateStartNormalized;
            return m_StateStartNormalized + (Time.time - m_StateStartTime) * speed / kStateLength;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            return new AnimatorStateInfo(m_StateName, m_StateHash, NormalizedTime(), kStateLength, speed);
        }

        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo("", 0, 0f, 0f, 1f);

        public bool IsInTransition(int layerIndex) => false;

        public void SetBool(string name, bool value) => m_Bools[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Bools[id] = value;
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) { bool v; return m_Bools.TryGetValue(id, out v) && v; }

        public void SetFloat(string name, float value) => m_Floats[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) { float v; return m_Floats.TryGetValue(id, out v) ? v : 0f; }

        public void SetInteger(string name, int value) => m_Ints[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Ints[id] = value;
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) { int v; return m_Ints.TryGetValue(id, out v) ? v : 0; }

        public void SetTrigger(string name) => m_Triggers[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Triggers[id] = true;
        public void ResetTrigger(string name) => m_Triggers.Remove(StringToHash(name));
        public void ResetTrigger(int id) => m_Triggers.Remove(id);
    }

    public class RuntimeAnimatorController : Object
    {
    }

    public struct AnimatorStateInfo
    {
        private readonly string m_Name;
        private readonly int m_Hash;
        private readonly float m_NormalizedTime;
        private readonly float m_Length;
        private readonly float m_Speed;

        internal AnimatorStateInfo(string name, int hash, float normalizedTime, float length, float speed)
        {
            m_Name = name ?? "";
            m_Hash = hash;
            m_NormalizedTime = normalizedTime;
            m_Length = length;
            m_Speed = speed;
        }

        public bool IsName(string name)
        {
            if (name == null) return false;
            if (Animator.StringToHash(name) == m_Hash) return true;
            return m_Name.Length > 0 && (m_Name.EndsWith("." + name) || name.EndsWith("." + m_Name));
        }
        public bool IsTag(string tag) => false;
        public int fullPathHash => m_Hash;
        public int shortNameHash => m_Hash;
        public int nameHash => m_Hash;
        public int tagHash => 0;
        public float normalizedTime => m_NormalizedTime;
        public float length => m_Length;
        public float speed => m_Speed;
        public float speedMultiplier => 1f;
        public bool loop => false;
    }
}
