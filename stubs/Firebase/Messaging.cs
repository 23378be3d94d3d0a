// Stand-in for Firebase.Messaging: no messages arrive by themselves; the host or a test raises the
// MessageReceived event with RaiseMessageReceived (no registration token ever arrives). As in the
// engine, an exception thrown by a handler is logged and the others still run. Written from the
// game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Firebase.Messaging
{
    public class FirebaseMessage
    {
        public FirebaseMessage(IDictionary<string, string> data) { Data = data ?? new Dictionary<string, string>(); }

        public IDictionary<string, string> Data { get; private set; }
    }

    public class TokenReceivedEventArgs : EventArgs
    {
        public string Token { get; private set; }
    }

    public class MessageReceivedEventArgs : EventArgs
    {
        public MessageReceivedEventArgs(FirebaseMessage message) { Message = message; }

        public FirebaseMessage Message { get; private set; }
    }

    public static class FirebaseMessaging
    {
        public static event EventHandler<TokenReceivedEventArgs> TokenReceived;
        public static event EventHandler<MessageReceivedEventArgs> MessageReceived;

        /// <summary>Called by the host or a test: a message with this data arrived.</summary>
        public static void RaiseMessageReceived(IDictionary<string, string> data) { Raise(MessageReceived, new MessageReceivedEventArgs(new FirebaseMessage(data))); }

        /// <summary>For tests: drops the handlers earlier scenes added (the events are static and outlive a scene).</summary>
        public static void Reset() { TokenReceived = null; MessageReceived = null; }

        static void Raise<T>(EventHandler<T> handlers, T args)
        {
            if (handlers == null) return;
            foreach (EventHandler<T> handler in handlers.GetInvocationList())
            {
                try { handler(null, args); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
