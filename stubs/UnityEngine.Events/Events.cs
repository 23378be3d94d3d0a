// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): real listener lists; Invoke calls the
// persistent calls the scene gives (a method by name on an object's scripts, with the event's
// argument), then the listeners added in code, in the order they were added. Written from the game's calls.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        [NonSerialized] internal readonly List<Delegate> listeners = new List<Delegate>();

        /// <summary>The listeners set in the inspector (the scene gives them); not Unity's layout.</summary>
        [SerializeField] internal PersistentCall[] m_PersistentCalls = new PersistentCall[0];

        internal void InvokePersistent(object arg)
        {
            foreach (PersistentCall call in m_PersistentCalls) Engine.Deliver(call.target, call.method, arg);
        }
    }

    /// <summary>A listener set in the inspector: `method` on the scripts of `target`.</summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (Delegate d in listeners.ToArray()) ((UnityAction<T0>)d)(arg0);
        }
    }
}
