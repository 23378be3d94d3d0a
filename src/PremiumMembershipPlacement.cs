/// <summary>
/// Premium membership placement values, with None as zero; the rest name start, focus, shop, ads,
/// interstitial and Losing spots.
/// </summary>
public enum PremiumMembershipPlacement
{
    None,
    PremiumMembershipStart,
    PremiumMembershipColdStart,
    PremiumMembershipOnFocus,
    PremiumMembershipShop,
    PremiumMembershipNoAds,
    PremiumMembershipInterstitial,
    PremiumMembership15Losing,
    PremiumMembership30Losing,
    PremiumMembership45Losing
}
