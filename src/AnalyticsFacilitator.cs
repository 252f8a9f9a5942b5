/*
 * Logs purchase analytics events, tagging each with the location held in the static IAPLocation
 * field, which other components set.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.Analytics;
using WelbeVel.IAP;

public class AnalyticsFacilitator
{
	static readonly string[] ignoreScenes = new[] { "StartUpScene", "GUI", "Essentials", "VictoryAnimation" };

	public static string IAPLocation;

	public static void LogPurchase(string ID)
	{
		AnalyticsManager.CreateEvent("Purchases", "Bought " + ID + "from: " + IAPLocation);
	}
}
