// Stand-in for UnityEngine.Events (UnityEvent, UnityAction): real listener lists; Invoke calls the
// persistent calls the scene gives (a method by name on an object's scripts, with the call's fixed
// argument if it has one, else the event's), then the listeners added in code, in the order they
// were added. Written from the game's calls.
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
            foreach (PersistentCall call in m_PersistentCalls)
                if (string.IsNullOrEmpty(call.argument)) Engine.Deliver(call.target, call.method, arg);
                else Engine.DeliverText(call.target, call.method, call.argument);
        }
    }

    /// <summary>A listener set in the inspector: `method` on the scripts of `target`, with the fixed `argument`
    /// (as text, read as the parameter of the overload that takes it) where the inspector gives one. No argument is
    /// null or empty (the scene builder gives an unset string its empty value, as Unity's serializer does).</summary>
    [Serializable]
    public class PersistentCall
    {
        public GameObject target;
        public string method;
        public string argument;
    }

    /// <summary>An event without argument, such as a button's click.</summary>
    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void Invoke() { InvokePersistent(null); }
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
