// Stand-in for Firebase.DynamicLinks: no link arrives by itself; the host or a test raises
// DynamicLinkReceived with RaiseDynamicLinkReceived. As in the engine, an exception thrown by a
// handler is logged and the others still run. Written from the game's calls.
using System;
using UnityEngine;

namespace Firebase.DynamicLinks
{
    public class ReceivedDynamicLinkEventArgs : EventArgs { }

    public static class DynamicLinks
    {
        public static event EventHandler<ReceivedDynamicLinkEventArgs> DynamicLinkReceived;

        /// <summary>For tests: drops the handlers earlier scenes added (the event is static and outlives a scene).</summary>
        public static void Reset() { DynamicLinkReceived = null; }

        /// <summary>Called by the host or a test: the app was opened from a dynamic link.</summary>
        public static void RaiseDynamicLinkReceived()
        {
            if (DynamicLinkReceived == null) return;
            ReceivedDynamicLinkEventArgs args = new ReceivedDynamicLinkEventArgs();
            foreach (EventHandler<ReceivedDynamicLinkEventArgs> handler in DynamicLinkReceived.GetInvocationList())
            {
                try { handler(null, args); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
