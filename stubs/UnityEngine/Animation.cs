// Stand-in for Unity's animation: the Animator keeps its state name, the state's time and its parameters; clips keep a name and length.
using System.Collections.Generic;

namespace UnityEngine
{
    public class AnimationClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length { get; set; } = 1f;
    }

    /// <summary>Named by the game's xLua configuration only.</summary>
    public struct Keyframe
    {
    }

    /// <summary>Named by the game's xLua configuration only.</summary>
    public class AnimationCurve
    {
    }

    public class RuntimeAnimatorController : Object
    {
        public virtual AnimationClip[] animationClips { get; set; } = new AnimationClip[0];

        /// <summary>The clip a state plays: the one with the state's name.</summary>
        internal virtual AnimationClip ClipOf(string state)
        {
            return System.Array.Find(animationClips, c => c != null && c.name == state);
        }
    }

    /// <summary>Plays other clips in place of the controller's, by the original clip's name.</summary>
    public class AnimatorOverrideController : RuntimeAnimatorController
    {
        private readonly Dictionary<string, AnimationClip> m_Overrides = new Dictionary<string, AnimationClip>();

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public AnimationClip this[string name]
        {
            get { return m_Overrides.TryGetValue(name, out AnimationClip clip) ? clip : runtimeAnimatorController?.ClipOf(name); }
            set { m_Overrides[name] = value; }
        }

        public override AnimationClip[] animationClips
        {
            get
            {
                AnimationClip[] clips = runtimeAnimatorController != null ? runtimeAnimatorController.animationClips : new AnimationClip[0];
                return System.Array.ConvertAll(clips, c => this[c.name] ?? c);
            }
        }

        internal override AnimationClip ClipOf(string state) { return this[state]; }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        /// <summary>Time in the state over its length: 1 at the end of the first play, more after it.</summary>
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }

        public bool IsName(string name) { return name == m_Name || name == "Base Layer." + m_Name; }
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    public class Animator : Behaviour
    {
        private int m_Owner;
        private Dictionary<string, float> m_Parameters;
        private string m_State = "";
        private float m_StateTime;
        private float m_Stamp;
        private float m_Speed = 1f;

        /// <summary>A blank controller (no clips) until one is set.</summary>
        public RuntimeAnimatorController runtimeAnimatorController { get; set; } = new RuntimeAnimatorController();

        public float speed
        {
            get { return m_Speed; }
            set
            {
                Advance();
                m_Speed = value;
            }
        }

        /// <summary>
        /// Brings the state's time up to Time.time at the current speed. A new animator (or a copy made by
        /// Instantiate) starts here, with its own parameters.
        /// </summary>
        private void Advance()
        {
            if (m_Owner != GetInstanceID())
            {
                m_Owner = GetInstanceID();
                m_Parameters = new Dictionary<string, float>();
                m_StateTime = 0f;
                m_Stamp = Time.time;
            }
            m_StateTime += (Time.time - m_Stamp) * m_Speed;
            m_Stamp = Time.time;
        }

        /// <summary>The clip of the current state, from the controller, else a one-second clip named after the state.</summary>
        private AnimationClip CurrentClip()
        {
            return runtimeAnimatorController?.ClipOf(m_State) ?? new AnimationClip { name = m_State };
        }

        /// <summary>Starts the state at normalizedTime; without one, a state already playing goes on.</summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Advance();
            if (float.IsNegativeInfinity(normalizedTime) && stateName == m_State)
            {
                return;
            }
            m_State = stateName;
            m_StateTime = Mathf.Max(normalizedTime, 0f) * CurrentClip().length;
        }

        /// <summary>Moves the state's time on by deltaTime at the current speed.</summary>
        public void Update(float deltaTime)
        {
            Advance();
            m_StateTime += deltaTime * m_Speed;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            float length = CurrentClip().length;
            return new AnimatorStateInfo { m_Name = m_State, length = length, normalizedTime = length > 0f ? m_StateTime / length : 1f };
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            return new[] { new AnimatorClipInfo { clip = CurrentClip() } };
        }

        public void SetFloat(string name, float value)
        {
            Advance();
            m_Parameters[name] = value;
        }

        public float GetFloat(string name)
        {
            Advance();
            return m_Parameters.TryGetValue(name, out float value) ? value : 0f;
        }
    }
}
