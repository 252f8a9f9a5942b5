/*
 * On enable, shows the remote-config offer objects when the configured special offer is active and
 * its product exists and is not yet purchased. Otherwise it shows the daily offer objects instead.
 * Neither set is hidden here.
 */
using UnityEngine;
using WelbeVel;
using WelbeVel.IAP;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.UI;

public class SpecialOfferHandler : MonoBehaviour
{
    public GameObject[] DailyOffers;
    public GameObject[] RemoteConfigOffers;
    [IAPSpecialOfferMenu]
    public string RemoteConfigID;

    private void OnEnable()
    {
        var specialoffer = Singleton<IAPManager>.Instance.GetSpecialOffer(RemoteConfigID);
        if(specialoffer.IsSpecialOffer)
        {
            var product = specialoffer.GetProduct();
            if(product != null && !product.IsPurchased)
            {
                for(int i = 0; i < RemoteConfigOffers.Length; i++)
                {
                    RemoteConfigOffers[i].SetActive(true);
                }
                // Returning here keeps the daily offers hidden while the remote offer applies.
                return;
            }
        }

        for(int i = 0; i < DailyOffers.Length; i++)
        {
            if(DailyOffers[i] != null)
            {
                DailyOffers[i].SetActive(true);
            }
        }
    }
}
