// Plain stand-ins for the ad service (AdsManager) and the analytics + billing service (GameServices):
// nothing is loaded, sent or charged; requests are only recorded.
using System.Collections.Generic;

public class AdsManager
{
	public static readonly AdsManager instance = new AdsManager();

	public void LoadAd() { }
}

public static class GameServices
{
	public static List<string> screenViews = new List<string>();
	public static List<string> purchaseRequests = new List<string>();

	public static void TrackScreenView(string name) => screenViews.Add(name);

	// Records the request; the purchase never completes (unpaid).
	public static void PurchaseConsumableInApp(string productId) => purchaseRequests.Add(productId);
}
