// Stand-in for Unity Analytics (UnityEngine.Analytics.Analytics, Gender): every call is written to the log.
using System.Globalization;

namespace UnityEngine.Analytics
{
    public enum Gender
    {
        Male,
        Female,
        Unknown
    }

    public static class Analytics
    {
        /// <summary>
        /// Only writes to the log, where Unity's version sends the event and returns an
        /// AnalyticsResult.
        /// </summary>
        public static void Transaction(string productId, decimal amount, string currency)
        {
            Debug.Log("[UnityAnalytics] Transaction " + productId + " " + amount.ToString(CultureInfo.InvariantCulture) + " " + currency);
        }

        public static void SetUserGender(Gender gender)
        {
            Debug.Log("[UnityAnalytics] SetUserGender " + gender);
        }

        public static void SetUserBirthYear(int birthYear)
        {
            Debug.Log("[UnityAnalytics] SetUserBirthYear " + birthYear);
        }
    }
}
