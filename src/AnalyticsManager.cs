/*
 * Sends purchase, ad, tutorial and subscription events to Adjust, each built from its own fixed
 * event token, and logs purchases through the Facebook SDK. The methods share no state and can be
 * called in any order. The serialized debug flag only adds a console line after each send. The
 * rewarded-session method also forwards the event to the Firebase analytics control.
 */
#region

using com.adjust.sdk;
using Firebase.Analytics;
using Scripts.Utilities;
using UnityEngine;
using System.Collections.Generic;

#endregion

public class AnalyticsManager : Singleton<AnalyticsManager>
{
    /// <summary>
    /// Set in the inspector to write a console line after each tracked call.
    /// </summary>
    [SerializeField] private bool debug;

    /// <summary>
    /// Adds revenue and the transaction id, then attaches the product and advertising ids both as
    /// callback and as partner parameters, so they reach both kinds of receiver.
    /// </summary>
    public void TrackRevenueAdjust(double unitPrice, string currencyCode, string transactionId, string productId, string advertisingID)
    {
        // The token picks which Adjust event is recorded; each method below uses a different one.
        var adjustEvent = new AdjustEvent("s3oq4y");
        adjustEvent.setRevenue(unitPrice, currencyCode);
        adjustEvent.setTransactionId(transactionId);
        adjustEvent.addCallbackParameter("ProductID", productId);
        adjustEvent.addPartnerParameter("ProductID", productId);
        adjustEvent.addCallbackParameter("AdvertisingID", advertisingID);
        adjustEvent.addPartnerParameter("AdvertisingID", advertisingID);
        Adjust.trackEvent(adjustEvent);

        if (debug)
            Debug.Log("[AnalyticsManager] TrackRevenueAdjust");
    }

    public void TrackFirstInAppPurchaseAdjust()
    {
        var adjustEvent = new AdjustEvent("6z49gm");
        Adjust.trackEvent(adjustEvent);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackFirstInAppPurchaseAdjust");
    }

    public void TrackWatchRewardedVideoAdjust()
    {
        var adjustEvent = new AdjustEvent("1zuspr");
        Adjust.trackEvent(adjustEvent);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackWatchRewardedVideoAdjust");
    }

    public void TrackRewardedVideoSessionTarget()
    {
        var adjustEvent = new AdjustEvent("6mb3s6");
        Adjust.trackEvent(adjustEvent);
        // The same session is also reported to Firebase through that control's singleton, before
        // the debug line.
        FirebaseAnalyticsControl.Instance.RewardedVideoSessionTarget();
        if (debug)
            Debug.Log("[AnalyticsManager] TrackRewardedVideoSessionTarget");
    }

    public void TrackTutorialCompleteAdjust()
    {
        var adjustEvent = new AdjustEvent("gdq56i");
        Adjust.trackEvent(adjustEvent);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackTutorialCompleteAdjust");
    }

    public void TrackIosDeviceAdjust()
    {
    }

    public void TrackOnetimeFeesAdjust()
    {
        var adjustEvent = new AdjustEvent("a7hqed");
        Adjust.trackEvent(adjustEvent);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackOnetimeFeesAdjust");
    }

    public void TrackPaidSubscriptionAdjust()
    {
        var adjustEvent = new AdjustEvent("8oqnc8");
        Adjust.trackEvent(adjustEvent);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackPaidSubscriptionAdjust");
    }

    public void TrackTrialSubscriptionAdjust()
    {
        var adjustEvent = new AdjustEvent("qc0p33");

        Adjust.trackEvent(adjustEvent);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackTrialSubscriptionAdjust");
    }

    /// <summary>
    /// The Facebook call takes a float price and a parameter dictionary; only the product id is
    /// passed, under the product_id key.
    /// </summary>
    public void TrackRevenueFB(float unitPrice, string currencyCode, string productId)
    {
        var parameters = new Dictionary<string, object>();
        parameters["product_id"] = productId;
        Facebook.Unity.FB.LogPurchase(unitPrice, currencyCode, parameters);
        if (debug)
            Debug.Log("[AnalyticsManager] TrackRevenueFB");
    }
}
