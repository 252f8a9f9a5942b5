/*
 * Keeps an integer currency balance on top of ObservableProperty. Adding and subtracting clamp the
 * balance at zero and raise effect callbacks, and earning logs an analytics event when an
 * AnalyticsID was given. Purchases first check whether the balance covers the cost, raising
 * OutOfCurrency when it does not, and only then subtract and log the spend.
 */
using UnityEngine;

namespace WelbeVel.Tools
{
    public class CurrencyProperty : ObservableProperty<int>
    {
        public System.Action<int, bool, Vector3> OnAddCurrencyFx;
        public System.Action<int, bool, Vector3> OnRemoveCurrencyFx;
        public System.Action OutOfCurrency;
        /// <summary>
        /// When empty, all analytics events from this property are skipped.
        /// </summary>
        private string AnalyticsID;

        public CurrencyProperty(int initialValue, bool _changedOnGet = false, string analyticsID = "") : base(initialValue, _changedOnGet)
        {
            AnalyticsID = analyticsID;
        }

        public virtual void AddCurrency(int value)
        {
            Property += value;
            // Negative additions are allowed but clamped, so 5 plus -8 leaves 0.
            Property = Mathf.Max(Property, 0);

            if (OnAddCurrencyFx != null)
            {
                // False marks the effect as having no UI position. The UIWorldPos overloads pass
                // true with a real position.
                OnAddCurrencyFx(value, false, Vector3.zero);
            }

            if(!string.IsNullOrEmpty(AnalyticsID))
            {
                Analytics.AnalyticsManager.CreateEvent(Analytics.AnalyticsEventType.EarnCurrency, AnalyticsID, value);
            }
        }

        public virtual void AddCurrency(int value, Vector3 UIWorldPos)
        {
            Property += value;
            Property = Mathf.Max(Property, 0);
            if (OnAddCurrencyFx != null)
            {
                OnAddCurrencyFx(value, true, UIWorldPos);
            }

            if (!string.IsNullOrEmpty(AnalyticsID))
            {
                Analytics.AnalyticsManager.CreateEvent(Analytics.AnalyticsEventType.EarnCurrency, AnalyticsID, value);
            }
        }

        /// <summary>
        /// To use analytics provide the itemName param
        /// </summary>
        public virtual bool PurchaseItem(int value, string itemName = "")
        {
            // The itemName is used only in the spend analytics event. Subtraction itself logs
            // nothing.
            if (CanPurchaseItem(value))
            {
                SubtractCurrency(value);

                if(!string.IsNullOrEmpty(AnalyticsID))
                {
                    Analytics.AnalyticsManager.CreateEvent(Analytics.AnalyticsEventType.SpendCurrency, itemName, AnalyticsID, value);
                }
                return true;
            }

            return false;
        }


        public virtual bool PurchaseItem(int value, Vector3 UIWorldPos, string itemName = "")
        {
            if (CanPurchaseItem(value))
            {
                SubtractCurrency(value, UIWorldPos);

                if (!string.IsNullOrEmpty(AnalyticsID))
                {
                    Analytics.AnalyticsManager.CreateEvent(Analytics.AnalyticsEventType.SpendCurrency, itemName, AnalyticsID, value);
                }
                return true;
            }

            return false;
        }

        public virtual bool CanPurchaseItem(int value)
        {
            // Reads the backing field directly. An exact match is allowed, while a balance of 50
            // against a cost of 60 fails and raises OutOfCurrency.
            if (_property - value < 0)
            {
                if (OutOfCurrency != null)
                {
                    OutOfCurrency();
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Raises the add effect without changing the balance.
        /// </summary>
        public virtual void PlayCurrencyFx(int value, Vector3 UIWorldPos)
        {
            if (OnAddCurrencyFx != null)
            {
                OnAddCurrencyFx(value, true, UIWorldPos);
            }
        }

        public virtual void SubtractCurrency(int value)
        {
            // No balance check is made here: 30 minus 50 is clamped to 0. Use PurchaseItem when
            // affordability matters.
            Property -= value;
            Property = Mathf.Max(Property, 0);
            
            // No removal effect is raised for a zero or negative amount.
            if(OnRemoveCurrencyFx != null && value > 0)
            {
                OnRemoveCurrencyFx(value, false, Vector3.zero);
            }
        }

        public virtual void SubtractCurrency(int value, Vector3 UIWorldPos)
        {
            Property -= value;
            Property = Mathf.Max(Property, 0);
            
            if(OnRemoveCurrencyFx != null && value > 0)
            {
                OnRemoveCurrencyFx(value, true, UIWorldPos);
            }
        }
    }
}
