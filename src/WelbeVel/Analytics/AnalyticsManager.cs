/*
 * Static front for analytics calls. Purchases and user details go to Unity Analytics, and
 * purchases also go to GoogleAnalyticsV4 when an instance exists. Screens and game events go to
 * Firebase Analytics. Typed AnalyticsEventType events become Firebase events, with parameters read
 * either from the player's Account or from the caller's positional data array.
 */
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.Analytics;

namespace WelbeVel.Analytics
{
    /// <summary>
    /// Main analytics container
    /// </summary>
    public static class AnalyticsManager
    {
        /// <summary>
        /// Filled lazily by the account property, which reads Account.Instance again on each access
        /// until it yields a non-null value.
        /// </summary>
        private static Account acc = null;
        private static Account account
        {
            get
            {
                if (acc == null)
                {
                    acc = Account.Instance;
                }

                return acc;
            }
        }

        private const string ParameterHardCurrency = "hard_currency";
        
        public static bool IsTutorial;

        /// <summary>
        /// Log a real money transaction
        /// </summary>
        /// <param name="productID">the transaction id</param>
        /// <param name="amount">the amount in the specified currency</param>
        /// <param name="currency">ISO-4217 currency-code, example https://sv.wikipedia.org/wiki/ISO_4217</param>
        public static void Transaction(string productID, decimal amount, string currency)
        {
            // Always reported to Unity Analytics. It goes to GoogleAnalyticsV4 only when its
            // instance exists, with the decimal amount converted to double.
            UnityEngine.Analytics.Analytics.Transaction(productID, amount, currency);

            if (GoogleAnalyticsV4.instance != null)
            {
                GoogleAnalyticsV4.instance.LogTransaction(productID, string.Empty,
                (double) amount, 0, 0, currency);
            }
        }

        public static void SetGender(Gender gender)
        {
            UnityEngine.Analytics.Analytics.SetUserGender(gender);
        }


        /// <summary>
        /// Set the year of the user (if we know this information)
        /// </summary>
        /// <param name="birthYear">An integer representing the year in the PST time zone</param>
        public static void SetUserBirthYear(int birthYear)
        {
            UnityEngine.Analytics.Analytics.SetUserBirthYear(birthYear);
        }

        /// <summary>
        /// Set screen name
        /// </summary>
        /// <param name="Name"></param>
        public static void CreateScreen(string Name)
        {
            FirebaseAnalytics.SetCurrentScreen(string.Empty, Name);
        }

        /// <summary>
        /// Invoke map events
        /// </summary>
        /// <param name="Category"></param>
        /// <param name="Name"></param>
        public static void CreateEvent(string Category, string Name)
        {
            // A null or empty Name logs the Category event through the overload taking a parameter
            // name and value, both passed empty. Otherwise Name becomes an integer parameter with
            // value 1, so CreateEvent("shop", "open") logs event shop with open = 1.
            if(string.IsNullOrEmpty(Name))
                FirebaseAnalytics.LogEvent(Category, string.Empty, string.Empty);
            else
                FirebaseAnalytics.LogEvent(Category, new Parameter(Name, 1));
        }

        /// <summary>
        /// Send on a new event(runtime)
        /// </summary>
        /// <param name="type"></param>
        /// <param name="data"></param>
        public static void CreateEvent(AnalyticsEventType type, params object[] data)
        {
            // data is positional and read with casts, so callers must pass the right types in
            // order. EarnCurrency needs (string currency name, int value), SpendCurrency needs
            // (string item name, string currency name, int value), and PresentOffer needs (string
            // item name). Too few items throws IndexOutOfRangeException. A wrong type throws
            // InvalidCastException, for example a boxed long where an int is expected.
            switch (type)
            {
                case AnalyticsEventType.None:
                    break;
                case AnalyticsEventType.LevelUp:
                    // LevelUp ignores data and reads everything from the account: the level, the
                    // current ship's display name, the HardCurrencyProperty value under Firebase's
                    // virtual currency name key, and the IapCurrencyProperty value under the
                    // custom hard_currency key.
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventLevelUp,
                        new Parameter(FirebaseAnalytics.ParameterLevel, account.Level),
                        new Parameter(FirebaseAnalytics.ParameterCharacter, account.CurrentPlayerShipData.UIFriendlyName),
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, account.HardCurrencyProperty.Property),
                        new Parameter(ParameterHardCurrency,account.IapCurrencyProperty.Property));

                    break;
                case AnalyticsEventType.EarnCurrency:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventEarnVirtualCurrency,
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, (string) data[0]),
                        new Parameter(FirebaseAnalytics.ParameterValue, (int) data[1])
                        );
                    break;
                case AnalyticsEventType.SpendCurrency:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventSpendVirtualCurrency,
                        new Parameter(FirebaseAnalytics.ParameterItemName, (string) data[0]),
                        new Parameter(FirebaseAnalytics.ParameterVirtualCurrencyName, (string) data[1]),
                        new Parameter(FirebaseAnalytics.ParameterValue, (int) data[2])
                        );
                    break;
                case AnalyticsEventType.RewardVideo:
                    break;
                case AnalyticsEventType.TutorialBegin:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialBegin);
                    break;
                case AnalyticsEventType.TutorialComplete:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventTutorialComplete);
                    break;
                case AnalyticsEventType.DailySpin:
                    break;
                case AnalyticsEventType.NewGame:
                    break;
                case AnalyticsEventType.ContinueGame:
                    break;
                case AnalyticsEventType.PresentOffer:
                    FirebaseAnalytics.LogEvent(FirebaseAnalytics.EventPresentOffer,
                        new Parameter(FirebaseAnalytics.ParameterItemName, (string) data[0]));
                    break;
                case AnalyticsEventType.TutorialSkip:
                    // Logs a single plain event, unlike the numbered tutorial_skip events that
                    // AnalyticsEventButton sends through the string overload.
                    FirebaseAnalytics.LogEvent("tutorial_skip");
                    break;
                default:
                    break;
            }
        }
    }
}
