// Stand-in for Google Analytics for Unity (GoogleAnalyticsV4): present, and writes what it is given to the log.
using System.Globalization;
using UnityEngine;

public class GoogleAnalyticsV4
{
    public static GoogleAnalyticsV4 instance { get; } = new GoogleAnalyticsV4();

    public void LogTransaction(string transID, string affiliation, double revenue, double tax, double shipping, string currencyCode)
    {
        Debug.Log("[GoogleAnalyticsV4] Transaction " + transID + " " + affiliation + " " + revenue.ToString(CultureInfo.InvariantCulture)
            + " tax " + tax.ToString(CultureInfo.InvariantCulture) + " shipping " + shipping.ToString(CultureInfo.InvariantCulture) + " " + currencyCode);
    }
}
