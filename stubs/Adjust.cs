// Stand-in for the Adjust SDK (com.adjust.sdk): plain. Tracked events are recorded in
// Adjust.Tracked, a GDPR forget-me request sets Adjust.ForgetMeRequested, and the Google ad id
// callback gets null (there is no device id). Nothing is sent. Written from the game's calls.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.adjust.sdk
{
    public class AdjustEvent
    {
        public AdjustEvent(string eventToken) { EventToken = eventToken; }

        public string EventToken { get; private set; }
        public double Revenue { get; private set; }
        public string Currency { get; private set; }
        public string TransactionId { get; private set; }
        public readonly Dictionary<string, string> CallbackParameters = new Dictionary<string, string>();
        public readonly Dictionary<string, string> PartnerParameters = new Dictionary<string, string>();

        public void setRevenue(double amount, string currency) { Revenue = amount; Currency = currency; }
        public void setTransactionId(string transactionId) { TransactionId = transactionId; }
        public void addCallbackParameter(string key, string value) { CallbackParameters[key] = value; }
        public void addPartnerParameter(string key, string value) { PartnerParameters[key] = value; }
    }

    public static class Adjust
    {
        /// <summary>The events tracked so far, oldest first. Tests may clear it.</summary>
        public static readonly List<AdjustEvent> Tracked = new List<AdjustEvent>();

        public static bool ForgetMeRequested;

        public static void trackEvent(AdjustEvent adjustEvent) { Tracked.Add(adjustEvent); }

        public static void gdprForgetMe() { ForgetMeRequested = true; }

        public static void getGoogleAdId(Action<string> onDeviceIdsRead)
        {
            try { onDeviceIdsRead(null); }
            catch (Exception e) { Debug.LogException(e); }
        }
    }
}
