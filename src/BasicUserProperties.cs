/// <summary>
/// Holds player stats and status flags copied into analytics event parameters.
/// </summary>
internal class BasicUserProperties
{
	public int goldAmount;

	public string noAdsStatus;

	public int knivesAvailable;

	public int throws;

	public int succesfullSticks;

	public string madeInAppPurchase;
}
