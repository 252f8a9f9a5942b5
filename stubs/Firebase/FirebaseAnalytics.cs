// Stand-in for Firebase Analytics (Firebase.Analytics.FirebaseAnalytics, Parameter): every call is written to the log.
using System.Globalization;
using System.Text;
using UnityEngine;

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string Name;
        internal readonly object Value;

        public Parameter(string parameterName, string parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public Parameter(string parameterName, long parameterValue)
        {
            Name = parameterName;
            Value = parameterValue;
        }

        public override string ToString()
        {
            return Name + "=" + System.Convert.ToString(Value, CultureInfo.InvariantCulture);
        }
    }

    public static class FirebaseAnalytics
    {
        public const string EventEarnVirtualCurrency = "earn_virtual_currency";
        public const string EventLevelUp = "level_up";
        public const string EventPresentOffer = "present_offer";
        public const string EventSpendVirtualCurrency = "spend_virtual_currency";
        public const string EventTutorialBegin = "tutorial_begin";
        public const string EventTutorialComplete = "tutorial_complete";
        public const string ParameterCharacter = "character";
        public const string ParameterItemName = "item_name";
        public const string ParameterLevel = "level";
        public const string ParameterValue = "value";
        public const string ParameterVirtualCurrencyName = "virtual_currency_name";
        public const string UserPropertySignUpMethod = "sign_up_method";

        public static void SetAnalyticsCollectionEnabled(bool enabled)
        {
            Write("SetAnalyticsCollectionEnabled " + enabled);
        }

        public static void SetUserId(string userId)
        {
            Write("SetUserId " + userId);
        }

        public static void SetUserProperty(string name, string property)
        {
            Write("SetUserProperty " + name + "=" + property);
        }

        public static void SetCurrentScreen(string screenName, string screenClass)
        {
            Write("SetCurrentScreen " + screenName + " " + screenClass);
        }

        public static void LogEvent(string name)
        {
            Write("LogEvent " + name);
        }

        public static void LogEvent(string name, string parameterName, string parameterValue)
        {
            Write("LogEvent " + name + " " + parameterName + "=" + parameterValue);
        }

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            var line = new StringBuilder("LogEvent ").Append(name);
            if (parameters != null)
            {
                foreach (Parameter p in parameters)
                {
                    line.Append(' ').Append(p);
                }
            }
            Write(line.ToString());
        }

        /// <summary>
        /// Every call ends here and only goes to the Unity log, so nothing is sent to Firebase.
        /// SetAnalyticsCollectionEnabled(false) does not stop later calls from being logged, unlike
        /// the SDK, which stops collecting.
        /// </summary>
        private static void Write(string line)
        {
            Debug.Log("[FirebaseAnalytics] " + line);
        }
    }
}
