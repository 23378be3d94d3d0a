// Stand-in for Unity's animation types. Animator and AnimatorStateInfo are plain: the animator
// records the triggers it is given, reports an unnamed current state, and animates nothing; the animation
// events of the clip a trigger plays (the clips are not written: the scene gives them in `events`)
// call their function by name on the object's scripts after their time, as Unity's do; events with
// an empty trigger are the entry clip's, played each time the animator is enabled (Engine wakes it).
// An event that keys the active state instead of a function sets the active state of the object or
// of its child at `path` at its time, as a clip that animates it does (a closing clip that ends with
// its object hidden), and one may key a control's interactable state the same way; an event's string
// parameter is passed to its function.
// AnimationCurve is real: Evaluate interpolates between the keys with their tangents (cubic
// Hermite) and holds the end values outside the keys' range; its keys sit in the public field
// m_Keys so the JsonUtility stand-in can read and write curves. Written from the game's calls.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        /// <summary>Every trigger set, in order (the record tests read).</summary>
        public readonly List<string> triggers = new List<string>();

        /// <summary>Plain: an animator is ready once it is active and enabled.</summary>
        public bool isInitialized { get { return isActiveAndEnabled; } }

        /// <summary>The animation events of the clips the triggers play; not a Unity member (the scene sets it).</summary>
        public TriggerEvent[] events = new TriggerEvent[0];

        /// <summary>The active states the playing clips still key, with the time each is due.</summary>
        readonly List<KeyValuePair<float, TriggerEvent>> keyed = new List<KeyValuePair<float, TriggerEvent>>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            PlayEvents(name);
        }

        /// <summary>The entry clip plays when the animator is enabled: its events have an empty trigger.</summary>
        void OnEnable()
        {
            keyed.Clear();
            PlayEvents("");
        }

        void Update()
        {
            foreach (KeyValuePair<float, TriggerEvent> state in keyed.Where(k => k.Key <= Time.time).ToArray())
            {
                keyed.Remove(state);
                Transform target = string.IsNullOrEmpty(state.Value.path) ? transform : transform.Find(state.Value.path);
                if (state.Value.active.HasValue) target.gameObject.SetActive(state.Value.active.Value);
                else target.GetComponent<UI.Selectable>().interactable = state.Value.interactable.Value;
            }
        }

        /// <summary>A clip that plays replaces the one playing, with the events and states it still had to come.</summary>
        void PlayEvents(string name)
        {
            if (events.Any(e => e.trigger == name))
            {
                keyed.Clear();
                foreach (TriggerEvent e in events.Where(e => e.function != null))
                    foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>()) Engine.CancelInvoke(m, e.function);
            }
            foreach (TriggerEvent e in events.Where(e => e.trigger == name && isActiveAndEnabled))
                if (e.active.HasValue || e.interactable.HasValue) keyed.Add(new KeyValuePair<float, TriggerEvent>(Time.time + e.time, e));
                else
                    foreach (MonoBehaviour m in gameObject.GetComponents<MonoBehaviour>())
                        if (Engine.FindMethod(m.GetType(), e.function) != null) Engine.Invoke(m, e.function, e.time, 0f, e.parameter == null ? new object[0] : new object[] { e.parameter });
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo(""); }
    }

    /// <summary>An animation event of the clip a trigger plays: `function` is called `time` seconds after the trigger,
    /// with its string `parameter` if it has one, or, where `active` (or `interactable`) is given, the active state of the
    /// object (or the interactable state of its control), or of its child at `path`, is keyed to it then.</summary>
    [Serializable]
    public class TriggerEvent
    {
        public string trigger;
        public float time;
        public string function;
        public string parameter;
        public bool? active;
        public bool? interactable;
        public string path;
    }

    public struct AnimatorStateInfo
    {
        readonly string name;

        internal AnimatorStateInfo(string name) { this.name = name; }

        public bool IsName(string name) { return this.name == name; }
    }

    [Serializable]
    public struct Keyframe
    {
        public float time;
        public float value;
        public float inTangent;
        public float outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] m_Keys = new Keyframe[0];

        public Keyframe[] keys { get { return m_Keys == null ? new Keyframe[0] : (Keyframe[])m_Keys.Clone(); } }
        public int length { get { return m_Keys == null ? 0 : m_Keys.Length; } }

        /// <summary>The curve's value at time t; keys are taken in time order as stored.</summary>
        public float Evaluate(float time)
        {
            int n = length;
            if (n == 0) return 0f;
            if (n == 1 || time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            float span = b.time - a.time;
            if (span <= 0f) return b.value;
            // An infinite tangent makes a step: the left key's value holds until the next key.
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float s = (time - a.time) / span, s2 = s * s, s3 = s2 * s;
            return (2f * s3 - 3f * s2 + 1f) * a.value + (s3 - 2f * s2 + s) * span * a.outTangent
                 + (-2f * s3 + 3f * s2) * b.value + (s3 - s2) * span * b.inTangent;
        }
    }
}
