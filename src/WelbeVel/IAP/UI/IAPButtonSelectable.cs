using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers.UI;

namespace WelbeVel.IAP.UI
{
    /// <summary>
    /// Special offer button that opens its matching full screen offer when clicked
    /// </summary>
    public class IAPButtonSelectable : IAPButtonCurrentSpecialOffer
    {

        // For throne room where the offer needs to be held until it's clicked on
        public override void OnPointerClick(PointerEventData eventData)
        {
            // Clicking opens the linked full-screen offer instead of purchasing, except during the
            // tutorial.
            if(matchingOffer != null && !Analytics.AnalyticsManager.IsTutorial)
            {
                matchingOffer.gameObject.SetActive(true);
            }
        }
    }
}
