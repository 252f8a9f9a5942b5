/*
 * When the UIButton on the same GameObject is clicked, asks the IAP manager singleton to log
 * product receipts.
 */
using UnityEngine;
using WelbeVel.IAP.Products;
using WelbeVel.MiniGames.Treasury;
using SimpleSingleton = WelbeVel.Singleton<Account>;
using LoadInScnSingleton = WelbeVel.Singleton<LoadInScenes>;

public class LogReceipts : MonoBehaviour {
    
    private void Awake()
    {
        // Requires a UIButton on this GameObject.
        GetComponent<WelbeVel.UI.UIButton>().onClick.AddListener(OnClick);
    }

    private void OnClick()
    {
        WelbeVel.Singleton<WelbeVel.IAP.IAPManager>.Instance.LogProductReceipts();
    }
}
