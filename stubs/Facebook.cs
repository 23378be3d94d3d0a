// Stand-in for the Facebook SDK (Facebook.Unity): plain. Logged purchases are recorded in
// FB.Purchases. Nothing is sent. Written from the game's calls.
using System.Collections.Generic;

namespace Facebook.Unity
{
    public static class FB
    {
        /// <summary>The purchases logged so far, oldest first. Tests may clear it.</summary>
        public static readonly List<(float Amount, string Currency, Dictionary<string, object> Parameters)> Purchases =
            new List<(float Amount, string Currency, Dictionary<string, object> Parameters)>();

        public static void LogPurchase(float logPurchase, string currency, Dictionary<string, object> parameters)
        {
            Purchases.Add((logPurchase, currency, parameters));
        }
    }
}
