/*
 * Sends analytics for the premium membership offer in three steps: shown, clicked and purchased.
 * The placement is tagged with where the offer appeared. SetPlacement records the current
 * placement, clears the click flag and logs a show event; ClickPlacement logs a click and sets the
 * flag. PurchasePlacement logs a purchase only if a placement is set and it was clicked, then
 * clears both, so each shown offer can report at most one purchase.
 */
using Scripts.Utilities;

public class PremiumMembershipPlacements : Singleton<PremiumMembershipPlacements>
{
    /// <summary>
    /// Set by ClickPlacement and cleared by both SetPlacement and PurchasePlacement, so a purchase
    /// counts only after a click on the same showing.
    /// </summary>
    bool placementClicked = false;
    /// <summary>
    /// None means no offer is on screen; PurchasePlacement checks this before logging.
    /// </summary>
    PremiumMembershipPlacement currentPlacement = PremiumMembershipPlacement.None;

    /// <summary>
    /// Each call replaces the placement and drops any earlier click, so showing a new offer before
    /// buying moves the purchase credit to the new placement.
    /// </summary>
    public void SetPlacement(PremiumMembershipPlacement placement)
    {
        currentPlacement = placement;
        placementClicked = false;

        // A placement without a case, None included, leaves the name empty, and the show event is
        // still sent with it.
        string analyticsEventName = string.Empty;

        switch (currentPlacement)
        {
            case PremiumMembershipPlacement.PremiumMembershipColdStart:
                analyticsEventName = "PremiumMembershipColdStartShow";
                break;

            case PremiumMembershipPlacement.PremiumMembershipShop:
                analyticsEventName = "PremiumMembershipShopShow";
                break;

            case PremiumMembershipPlacement.PremiumMembership15Losing:
                analyticsEventName = "PremiumMembership15LosingShow";
                break;

            case PremiumMembershipPlacement.PremiumMembership30Losing:
                analyticsEventName = "PremiumMembership30LosingShow";
                break;

            case PremiumMembershipPlacement.PremiumMembership45Losing:
                analyticsEventName = "PremiumMembership45LosingShow";
                break;
            
            case PremiumMembershipPlacement.PremiumMembershipNoAds:
                analyticsEventName = "PremiumMembershipNoAdsShow";
                break;

            case PremiumMembershipPlacement.PremiumMembershipInterstitial:
                analyticsEventName = "PremiumMembershipInterstitialShow";
                break;
            
            case PremiumMembershipPlacement.PremiumMembershipStart:
                analyticsEventName = "PremiumMembershipStartShow";
                break;

            case PremiumMembershipPlacement.PremiumMembershipOnFocus:
                analyticsEventName = "PremiumMembershipOnFocusShow";
                break;
        }
        Singleton<FirebaseAnalyticsControl>.Instance.PremiumMembershipPlacementEvent(analyticsEventName);
    }

    /// <summary>
    /// Uses the placement from the last SetPlacement. The event is sent and the flag set even when
    /// the placement is None.
    /// </summary>
    public void ClickPlacement()
    {
        string analyticsEventName = string.Empty;

        switch (currentPlacement)
        {
            case PremiumMembershipPlacement.PremiumMembershipColdStart:
                analyticsEventName = "PremiumMembershipColdStartClick";
                break;

            case PremiumMembershipPlacement.PremiumMembershipShop:
                analyticsEventName = "PremiumMembershipShopClick";
                break;

            case PremiumMembershipPlacement.PremiumMembership15Losing:
                analyticsEventName = "PremiumMembership15LosingClick";
                break;

            case PremiumMembershipPlacement.PremiumMembership30Losing:
                analyticsEventName = "PremiumMembership30LosingClick";
                break;

            case PremiumMembershipPlacement.PremiumMembership45Losing:
                analyticsEventName = "PremiumMembership45LosingClick";
                break;

            case PremiumMembershipPlacement.PremiumMembershipNoAds:
                analyticsEventName = "PremiumMembershipNoAdsClick";
                break;

            case PremiumMembershipPlacement.PremiumMembershipInterstitial:
                analyticsEventName = "PremiumMembershipInterstitialClick";
                break;

            case PremiumMembershipPlacement.PremiumMembershipStart:
                analyticsEventName = "PremiumMembershipStartClick";
                break;

            case PremiumMembershipPlacement.PremiumMembershipOnFocus:
                analyticsEventName = "PremiumMembershipOnFocusClick";
                break;
        }
        Singleton<FirebaseAnalyticsControl>.Instance.PremiumMembershipPlacementEvent(analyticsEventName);
        placementClicked = true;
    }

    /// <summary>
    /// Example: SetPlacement(Shop), then ClickPlacement, then PurchasePlacement logs
    /// "PremiumMembershipShopPurchase". A second PurchasePlacement logs nothing, because the state
    /// was cleared.
    /// </summary>
    public void PurchasePlacement()
    {
        string analyticsEventName = string.Empty;

        switch (currentPlacement)
        {
            case PremiumMembershipPlacement.PremiumMembershipColdStart:
                analyticsEventName = "PremiumMembershipColdStartPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembershipShop:
                analyticsEventName = "PremiumMembershipShopPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembership15Losing:
                analyticsEventName = "PremiumMembership15LosingPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembership30Losing:
                analyticsEventName = "PremiumMembership30LosingPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembership45Losing:
                analyticsEventName = "PremiumMembership45LosingPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembershipNoAds:
                analyticsEventName = "PremiumMembershipNoAdsPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembershipInterstitial:
                analyticsEventName = "PremiumMembershipInterstitialPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembershipStart:
                analyticsEventName = "PremiumMembershipStartPurchase";
                break;

            case PremiumMembershipPlacement.PremiumMembershipOnFocus:
                analyticsEventName = "PremiumMembershipOnFocusPurchase";
                break;

        }

        // Without a prior click, or with no placement set, the purchase is not logged, but the
        // state below is still cleared.
        if (currentPlacement != PremiumMembershipPlacement.None && placementClicked)
        {
            Singleton<FirebaseAnalyticsControl>.Instance.PremiumMembershipPlacementEvent(analyticsEventName);
        }

        currentPlacement = PremiumMembershipPlacement.None;
        placementClicked = false;
    }


}
