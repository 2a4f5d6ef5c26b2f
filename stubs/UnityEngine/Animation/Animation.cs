// Part of the stand-in for the Unity engine: legacy Animation and Animator as named clips with lengths on the stand-in's clock (nothing moves).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public class AnimationClip : Object
    {
        public float length { get; private set; }

        internal AnimationClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        // "Idle:1,Run:0.8" -> clips named Idle and Run lasting 1 and 0.8 seconds.
        internal static List<AnimationClip> Parse(string list)
        {
            List<AnimationClip> clips = new List<AnimationClip>();
            foreach (string item in (list ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = item.Split(':');
                clips.Add(new AnimationClip(pair[0].Trim(), pair.Length > 1 ? float.Parse(pair[1], System.Globalization.CultureInfo.InvariantCulture) : 1));
            }
            return clips;
        }
    }

    /// <summary>
    /// Playback position of one clip, advanced lazily from Time.time whenever it is read.
    /// </summary>
    public class AnimationState
    {
        private Animation m_Animation;
        private bool m_Enabled;
        private float m_Time;
        private float m_Speed = 1;
        private float m_Stamp;

        public AnimationClip clip { get; private set; }
        public WrapMode wrapMode { get; set; }
        public float weight { get; set; }

        internal AnimationState(Animation animation, AnimationClip clip)
        {
            m_Animation = animation;
            this.clip = clip;
        }

        public string name { get { return clip.name; } }
        public float length { get { return clip.length; } }

        private WrapMode Mode
        {
            get { return wrapMode != WrapMode.Default ? wrapMode : m_Animation.wrapMode; }
        }

        // Brings time up to now; a Once clip stops and rewinds at its end.
        private void Sync()
        {
            float now = Time.time;
            if (m_Enabled)
            {
                m_Time += (now - m_Stamp) * m_Speed;
                WrapMode mode = Mode;
                if (m_Time >= length && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever)
                {
                    m_Enabled = false;
                    m_Time = 0;
                }
            }
            m_Stamp = now;
        }

        public bool enabled
        {
            get { Sync(); return m_Enabled; }
            set { Sync(); m_Enabled = value; }
        }

        public float time
        {
            get
            {
                Sync();
                WrapMode mode = Mode;
                return mode == WrapMode.ClampForever ? Mathf.Min(m_Time, length) : m_Time;
            }
            set { Sync(); m_Time = value; }
        }

        public float normalizedTime
        {
            get { return length > 0 ? time / length : 0; }
            set { time = value * length; }
        }

        public float speed
        {
            get { return m_Speed; }
            set { Sync(); m_Speed = value; }
        }
    }

    /// <summary>
    /// Clips come from the prefab attribute clips="Name:seconds,..."; the first is the default clip.
    /// </summary>
    public class Animation : Behaviour, IEnumerable
    {
        [SerializeField] private string clips;
        public WrapMode wrapMode;
        private List<AnimationState> m_States;

        private List<AnimationState> States
        {
            get
            {
                if (m_States == null)
                {
                    m_States = new List<AnimationState>();
                    foreach (AnimationClip c in AnimationClip.Parse(clips))
                    {
                        m_States.Add(new AnimationState(this, c));
                    }
                }
                return m_States;
            }
        }

        /// <summary>
        /// Read-only in this stub, unlike Unity's Animation.clip, which can also be set.
        /// </summary>
        public AnimationClip clip
        {
            get { return States.Count > 0 ? States[0].clip : null; }
        }

        public AnimationState this[string name]
        {
            get { return States.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return States.Exists(s => s.enabled); }
        }

        public IEnumerator GetEnumerator()
        {
            return States.GetEnumerator();
        }

        public AnimationClip GetClip(string name)
        {
            AnimationState state = this[name];
            return state != null ? state.clip : null;
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        // Stops the others; a clip that is already playing goes on without rewinding.
        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                return false;
            }
            foreach (AnimationState s in States)
            {
                if (s != state)
                {
                    s.enabled = false;
                    s.time = 0;
                }
            }
            if (!state.enabled)
            {
                state.time = 0;
                state.enabled = true;
            }
            state.weight = 1;
            return true;
        }

        public bool Play()
        {
            return clip != null && Play(clip.name);
        }

        // No blending: the same as Play.
        public void CrossFade(string animation, float fadeLength = 0.3f)
        {
            Play(animation);
        }

        public void Stop()
        {
            foreach (AnimationState s in States)
            {
                s.enabled = false;
                s.time = 0;
            }
        }

        public void Stop(string name)
        {
            AnimationState state = this[name];
            if (state != null)
            {
                state.enabled = false;
                state.time = 0;
            }
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;

        public float length { get; internal set; }
        public float normalizedTime { get; internal set; }

        public bool IsName(string name)
        {
            // Any prefix before the dot is accepted, so a wrong layer name still matches, unlike
            // Unity, which compares the whole layer.state path.
            return name == m_Name || name.EndsWith("." + m_Name);
        }
    }

    /// <summary>
    /// States come from the prefab attribute states="Name:seconds,..."; the first is the default state.
    /// normalizedTime keeps counting past 1 as in Unity (2.5 = third pass, halfway).
    /// </summary>
    public class Animator : Behaviour
    {
        [SerializeField] private string states;
        private List<AnimationClip> m_States;
        private AnimationClip m_Current;
        private float m_Time;
        private float m_Stamp;
        private float m_Speed = 1;

        private void Sync()
        {
            if (m_States == null)
            {
                m_States = AnimationClip.Parse(states);
                m_Current = m_States.Count > 0 ? m_States[0] : null;
                m_Stamp = Time.time;
            }
            m_Time += (Time.time - m_Stamp) * m_Speed;
            m_Stamp = Time.time;
        }

        public float speed
        {
            get { return m_Speed; }
            set { Sync(); m_Speed = value; }
        }

        // A new state starts at normalizedTime (0 when not given); the current state goes on unless a time is given.
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            // layer is ignored in this stub, which has a single list of states, unlike Unity,
            // which plays on the given layer.
            Sync();
            AnimationClip state = m_States.Find(s => s.name == stateName);
            if (state == null)
            {
                Debug.LogWarning("Animator.GotoState: State could not be found");
                return;
            }
            if (state != m_Current || !float.IsNegativeInfinity(normalizedTime))
            {
                m_Time = float.IsNegativeInfinity(normalizedTime) ? 0 : normalizedTime * state.length;
            }
            m_Current = state;
        }

        // No blending: the same as Play.
        public void CrossFade(string stateName, float normalizedTransitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity)
        {
            Play(stateName, layer, normalizedTime);
        }

        /// <summary>
        /// layerIndex is ignored; Unity returns the state of the layer asked for.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Sync();
            AnimatorStateInfo info = new AnimatorStateInfo();
            if (m_Current != null)
            {
                info.m_Name = m_Current.name;
                info.length = m_Current.length;
                info.normalizedTime = m_Current.length > 0 ? m_Time / m_Current.length : 0;
            }
            return info;
        }
    }
}
