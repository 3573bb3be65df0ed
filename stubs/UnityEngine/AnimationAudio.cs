// Stand-in for the Unity engine (UnityEngine): Animation (clips play for their length in real time
// and fire their events as messages to the GameObject), Animator (parameters, states, and
// StateMachineBehaviour enter/exit calls), AudioSource/AudioListener/AudioClip (timed, silent).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; } = "";
        public string stringParameter { get; set; } = "";
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; internal set; }
        public float frameRate { get; set; } = 30;
        public WrapMode wrapMode { get; set; }
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    /// <summary>
    /// Plays one clip at a time for its length (real time); Loop wrap mode repeats. Each frame the
    /// events passed are sent to the GameObject's scripts (method with 0 parameters or one taking
    /// the event's string/float/int/object parameter or the AnimationEvent).
    /// </summary>
    public sealed class Animation : Behaviour
    {
        AnimationClip[] m_Animations = new AnimationClip[0];
        Dictionary<string, AnimationClip> m_Added = new Dictionary<string, AnimationClip>();
        string m_Current;
        AnimationClip m_CurrentClip;
        double m_Start;
        float m_Done = -1;
        int m_Cycle;
        int m_PlayId;
        bool m_Playing;

        public AnimationClip clip { get; set; }
        public bool playAutomatically { get; set; } = true;
        public WrapMode wrapMode { get; set; }

        public void AddClip(AnimationClip clip, string newName)
        {
            if (clip == null) throw new ArgumentNullException(nameof(clip));
            m_Added[newName] = clip;
        }

        AnimationClip GetClip(string name)
        {
            if (m_Added.TryGetValue(name, out AnimationClip c)) return c;
            return m_Animations.FirstOrDefault(a => a != null && a.name == name) ?? (clip != null && clip.name == name ? clip : null);
        }

        public bool Play() => clip != null && Play(clip.name);

        public bool Play(string animation)
        {
            AnimationClip c = GetClip(animation);
            if (c == null)
            {
                Debug.LogWarning("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            m_Current = animation;
            m_CurrentClip = c;
            m_Start = Engine.RealTime;
            m_Done = -1;
            m_Cycle = 0;
            m_PlayId++;
            m_Playing = true;
            return true;
        }

        public void Stop() => m_Playing = false;

        public void Stop(string name)
        {
            if (m_Current == name) m_Playing = false;
        }

        bool Looping => (m_CurrentClip.wrapMode == WrapMode.Default ? wrapMode : m_CurrentClip.wrapMode) == WrapMode.Loop;

        public bool isPlaying => m_Playing && (Looping || Engine.RealTime - m_Start < m_CurrentClip.length);
        public bool IsPlaying(string name) => isPlaying && m_Current == name;

        /// <summary>Fires the events passed since the last tick (Engine.Step, after the coroutines).</summary>
        internal void Tick()
        {
            if (!m_Playing) return;
            int id = m_PlayId;
            float length = m_CurrentClip.length;
            double elapsed = Engine.RealTime - m_Start;
            int cycle = Looping && length > 0 ? (int)(elapsed / length) : 0;
            for (int guard = 0; m_Cycle < cycle && guard < 100; guard++)
            {
                Fire(length);
                if (m_PlayId != id) return;
                m_Cycle++;
                m_Done = -1;
            }
            m_Cycle = cycle;
            Fire((float)Math.Min(elapsed - cycle * (double)length, length));
            if (m_PlayId == id && !Looping && elapsed >= length) m_Playing = false;
        }

        void Fire(float upTo)
        {
            AnimationClip current = m_CurrentClip;
            int id = m_PlayId;
            foreach (AnimationEvent e in current.events.OrderBy(e => e.time).ToArray())
            {
                if (e.time > m_Done && e.time <= upTo && m_Playing && m_PlayId == id) Engine.SendAnimationEvent(gameObject, e, current.name);
            }
            if (m_PlayId == id) m_Done = Math.Max(m_Done, upTo);
        }

        internal override void OnEngine(string message)
        {
            if (message == "OnEnable" && playAutomatically && clip != null && !m_Playing) Play();
            if (message == "OnDisable") m_Playing = false;
        }
    }

    public class RuntimeAnimatorController : Object
    {
        public AnimationClip[] animationClips { get; set; } = new AnimationClip[0];
    }

    public struct AnimatorStateInfo
    {
        internal string m_Name;
        internal float m_Length;
        internal float m_Time;

        /// <summary>The state name, or "Base Layer." + name.</summary>
        public bool IsName(string name) => m_Name != null && (name == m_Name || name == "Base Layer." + m_Name);
        /// <summary>Stand-in: Animator.StringToHash of the state name (both hashes).</summary>
        public int shortNameHash => m_Name == null ? 0 : Animator.StringToHash(m_Name);
        /// <summary>
        /// Unity's fullPathHash hashes the layer-qualified path (for example "Base Layer.Run"), so
        /// it differs from shortNameHash. Here both are the hash of the bare state name.
        /// </summary>
        public int fullPathHash => shortNameHash;
        public int nameHash => shortNameHash;
        public float length => m_Length;
        public float normalizedTime => m_Length > 0 ? m_Time / m_Length : 0;
    }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
        public float weight { get; internal set; }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    /// <summary>
    /// No state machine data: Play/CrossFade switch to the named state at once, SetTrigger switches
    /// to the state named as the trigger. Each switch calls OnStateExit (old state) then OnStateEnter
    /// (new state) on the behaviours while the Animator is active and enabled. A state lasts the
    /// length of the controller's clip of that name (else 1 s) for normalizedTime.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        Dictionary<string, object> m_Params = new Dictionary<string, object>();
        List<StateMachineBehaviour> m_Behaviours = new List<StateMachineBehaviour>();
        string m_State;
        double m_StateStart;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1;

        /// <summary>Stand-in: attach a StateMachineBehaviour (Unity takes them from the controller asset).</summary>
        public void AddBehaviour(StateMachineBehaviour behaviour) => m_Behaviours.Add(behaviour);

        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }

        T Get<T>(string name) => m_Params.TryGetValue(name, out object v) && v is T t ? t : default(T);
        public void SetFloat(string name, float value) => m_Params[name] = value;
        public float GetFloat(string name) => Get<float>(name);
        public void SetInteger(string name, int value) => m_Params[name] = value;
        public int GetInteger(string name) => Get<int>(name);
        public void SetBool(string name, bool value) => m_Params[name] = value;
        public bool GetBool(string name) => Get<bool>(name);
        public void ResetTrigger(string name) => m_Params[name] = false;

        /// <summary>The trigger is consumed by switching to the state of the same name.</summary>
        public void SetTrigger(string name)
        {
            m_Params[name] = true;
            SwitchState(name);
            m_Params[name] = false;
        }

        /// <summary>
        /// The layer and normalizedTime arguments are ignored and the state always starts from its
        /// beginning, unlike Unity, where a normalizedTime argument sets the starting point within
        /// the state.
        /// </summary>
        public void Play(string stateName, int layer = -1, float normalizedTime = float.NegativeInfinity) => SwitchState(stateName);
        /// <summary>
        /// transitionDuration is ignored, so there is no blend. In Unity, normalizedTime sets the
        /// starting point within the state, but here it is ignored as well.
        /// </summary>
        public void CrossFade(string stateName, float transitionDuration, int layer = -1, float normalizedTime = float.NegativeInfinity) => SwitchState(stateName);

        AnimationClip ClipOf(string state) => runtimeAnimatorController?.animationClips.FirstOrDefault(c => c != null && c.name == state);

        AnimatorStateInfo Info(string state)
        {
            AnimationClip c = ClipOf(state);
            return new AnimatorStateInfo { m_Name = state, m_Length = c != null ? c.length : 1, m_Time = (float)(Engine.RealTime - m_StateStart) * speed };
        }

        /// <summary>
        /// This stub calls OnStateExit and OnStateEnter synchronously inside Play, CrossFade or
        /// SetTrigger. Unity instead calls them during the Animator's own update, after the call
        /// has returned.
        /// </summary>
        void SwitchState(string state)
        {
            bool live = isActiveAndEnabled;
            if (m_State != null && live) Notify(Info(m_State), true);
            m_State = state;
            m_StateStart = Engine.RealTime;
            if (live) Notify(Info(state), false);
        }

        void Notify(AnimatorStateInfo info, bool exit)
        {
            foreach (StateMachineBehaviour b in m_Behaviours.ToArray())
            {
                try
                {
                    if (exit) b.OnStateExit(this, info, 0);
                    else b.OnStateEnter(this, info, 0);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => m_State == null ? default(AnimatorStateInfo) : Info(m_State);
        /// <summary>
        /// This stub always gives an empty default, because it has no transitions. Unity gives the
        /// target state's info while a transition is in progress.
        /// </summary>
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default(AnimatorStateInfo);

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            AnimationClip c = m_State == null ? null : ClipOf(m_State);
            return c == null ? new AnimatorClipInfo[0] : new[] { new AnimatorClipInfo { clip = c, weight = 1 } };
        }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];

        /// <summary>Each Animator copy gets its own behaviour instances, as Unity does.</summary>
        internal override void OnCopied(Component source)
        {
            m_Behaviours = m_Behaviours.Select(b => (StateMachineBehaviour)Serializer.CopyObject(b)).ToList();
        }
    }

    public sealed class AudioClip : Object
    {
        public float length { get; internal set; }
    }

    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>Silent: isPlaying from Play until the clip's length (divided by pitch) has passed, unless looping.</summary>
    public sealed class AudioSource : Behaviour
    {
        bool m_Playing;
        bool m_Paused;
        double m_Start;
        double m_PausedAt;
        double m_OneShotEnd;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1;
        public float pitch { get; set; } = 1;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;

        double Now => m_Paused ? m_PausedAt : Engine.RealTime;
        double Length => clip == null ? 0 : clip.length / Math.Max(Math.Abs(pitch), 1e-6f);

        public bool isPlaying
        {
            get
            {
                if (m_Paused) return false;
                if (m_Playing && !loop && Now - m_Start >= Length) m_Playing = false;
                return m_Playing || Engine.RealTime < m_OneShotEnd;
            }
        }

        /// <summary>Seconds into the clip.</summary>
        public float time
        {
            get
            {
                if (!m_Playing || clip == null || clip.length <= 0) return 0;
                double t = (Now - m_Start) * pitch;
                return (float)(loop ? t % clip.length : Math.Min(t, clip.length));
            }
            set { m_Start = Now - value / Math.Max(Math.Abs(pitch), 1e-6f); }
        }

        public void Play()
        {
            m_Playing = clip != null;
            m_Paused = false;
            m_Start = Engine.RealTime;
        }

        /// <summary>
        /// This stub ignores volumeScale and only extends isPlaying until the longest one-shot
        /// ends. Unity mixes the clip in at that volume scale.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1)
        {
            if (clip != null) m_OneShotEnd = Math.Max(m_OneShotEnd, Engine.RealTime + clip.length);
        }

        public void Stop()
        {
            m_Playing = false;
            m_Paused = false;
            m_OneShotEnd = 0;
        }

        public void Pause()
        {
            if (!isPlaying) return;
            m_Paused = true;
            m_PausedAt = Engine.RealTime;
        }

        public void UnPause()
        {
            if (!m_Paused) return;
            m_Start += Engine.RealTime - m_PausedAt;
            m_Paused = false;
        }

        internal override void OnEngine(string message)
        {
            if (message == "OnEnable" && playOnAwake && clip != null) Play();
            if (message == "OnDisable") Stop();
        }
    }
}
