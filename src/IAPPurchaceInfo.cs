using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelbeVel.IAP.Products;
using WelbeVel.MiniGames.Treasury;
using WelbeVel.UI;
using WelbeVel.Analytics;
using WelbeVel;

/// <summary>
/// Drives the store preview panel: picks the product for the current tab, fills the preview, and
/// handles the purchase button.
/// </summary>
public class IAPPurchaceInfo : MonoBehaviour
{

    /// <summary>
    /// Values must match the tab indices of the UISwitchMenu and the order of StartIAP,
    /// BookKeeperColors, BookKeeperTexts and BookKeeperTabs.
    /// </summary>
    public enum IAPInfo //name for the type of products
    {
        Ships = 0,
        Gems = 1,
        Gold = 2,
        Packs = 3,
        Chests = 4
    }
    public IAPInfo CurrentPreview;
    public List<int> PackItemsAmount = new List<int>();
    /// <summary>
    /// Default product per tab, indexed by IAPInfo; needs at least five entries.
    /// </summary>
    public List<WelbeVel.IAP.Products.IAPProduct> StartIAP = new List<WelbeVel.IAP.Products.IAPProduct>();

    [Header("Preview Objects")] //Used to show details of the product
    public Image PreviewImage;
    public RawImage PreviewRawImage;
    public Text PreviewText;
    public Text PreviewPrice;
    public Text PreviewTitle;
    public WelbeVel.UI.UIButton PurchaseBtn;
    public Spin3DObject Preview3D;

    [Header("Preview Bonus Objects")] //Used to show what the product will give to the player
    public Image PreviewBonusContainer;
    public Image PreviewBonusImage;
    public Text PreviewBonusText;
    public Text PreviewBonusOnlyText;

    [Header("Book Objects")] //Used for the screen of the book keeper
    public Image BookKeeper;
    public Text BookKeeperText;
    public List<Color32> BookKeeperColors = new List<Color32>();
    public List<string> BookKeeperTexts = new List<string>();
    public List<GameObject> BookKeeperTabs = new List<GameObject>();

    [Header("StarterPack Objects")]//Used to display the items you will in get the pack
    public GameObject PackItems;
    public List<Text> PackValues = new List<Text>();

    [Header("Ship Stats")]//Used to show the basic stats of the ship for the player
    public GameObject PreviewShipStatsObject;
    public List<Text> PreviewShipStats = new List<Text>();

    [Header("Preview Data")]
    public TreasuryItemsData TreasuryItemsData;

    private WelbeVel.IAP.Products.IAPProduct IAPProduct; //Holds the IAP product information for the product
    private BattleShip.IAP.IAPCurrencyProduct IAPCurrenctyProduct; //Holds the IAP product for gems
    private BattleShip.IAP.HardCurrencyProduct HardCurrenctyProduct; //Holds the IAP product for gold
    private BattleShip.IAP.StarterPackProduct PackProduct; //Holds the IAP product for packs
    private BattleShip.IAP.ShipProduct ShipProduct; //Holds the IAP product for ships
    private TreasureChestProduct ChestProduct; //Holds the IAP product for chest

    private BattleShip.IAP.IAPCurrencyProduct LastIAPCurrenctyProduct; //Holds the previews IAP product for gems
    private BattleShip.IAP.HardCurrencyProduct LastHardCurrenctyProduct; //Holds the previews IAP product for gold
    private BattleShip.IAP.StarterPackProduct LastPackProduct; //Holds the previews IAP product for packs
    private BattleShip.IAP.ShipProduct LastShipProduct; //Holds the previews IAP product for ships
    private TreasureChestProduct LastChestProduct; //Holds the previews IAP product for chests

    private Sprite lastImage;
    private TreasureInfoSaveData curInfo;
    private List<TreasureItem> curRewards;
    /// <summary>
    /// -1 means no tab has been shown yet.
    /// </summary>
    private int lastBookKeeperTab = -1; //Stores the last switch
    /// <summary>
    /// When true, UpdateMenu takes IAPProduct as the new selection; when false it restores the last
    /// previewed product of that tab.
    /// </summary>
    private bool updateIAPProduct = true;


    private void Awake()
    {
        WelbeVel.UI.UISwitchMenu mainMenu = GetComponent<WelbeVel.UI.UISwitchMenu>();
        // Requires a UISwitchMenu on the same object, otherwise Awake throws.
        mainMenu.OnIndexChanged.AddListener(MenuChanged);

        PurchaseBtn.onClick.AddListener(PurchaseObject);
    }

    private void OnEnable()
    {
    }

    private void OnDisable()
    {
    }

    public void MenuChanged(int num)
    {
        CurrentPreview = (IAPInfo)num;//stores the type of the current preview

        BookKeeper.color = BookKeeperColors[num];//changes the color of the background screen for the book keeper
        BookKeeperText.text = BookKeeperTexts[num];//changes the text on the background screen of the book keeper

        // Re-shows the tab button hidden last time and hides the current one.
        if (lastBookKeeperTab >= 0)
        {
            BookKeeperTabs[lastBookKeeperTab].SetActive(true);//activates the tab that was last visited
            BookKeeperTabs[num].SetActive(false);//disables the tab that is being visited to avoid overlapping
            lastBookKeeperTab = num;//stores the last visited tab
        }
        else
        {
            lastBookKeeperTab = num;//stores the last visited tab
            BookKeeperTabs[num].SetActive(false);//disables the tab that is being visited to avoid overlapping
        }

        switch (num)
        {
            case 0:
                // A tab falls back to its StartIAP default only until a product of that type has
                // been shown.
                if (ShipProduct == null) //a ship has not been selected by the player yet
                {
                    IAPProduct = StartIAP[0];
                    updateIAPProduct = true;
                }
                break;
            case 1:
                if (IAPCurrenctyProduct == null)  //a gem pack has not been selected by the player yet
                {
                    IAPProduct = StartIAP[1];
                    updateIAPProduct = true;
                }
                break;
            case 2:
                if (HardCurrenctyProduct == null) //a gold pack has not been selected by the player yet
                {
                    IAPProduct = StartIAP[2];
                    updateIAPProduct = true;
                }
                break;
            case 3:
                if (PackProduct == null)//a starter pack has not been selected by the player yet
                {
                    IAPProduct = StartIAP[3];
                    updateIAPProduct = true;
                }
                break;
            case 4:
                if (ChestProduct == null)
                {
                    IAPProduct = StartIAP[4];
                    updateIAPProduct = true;
                }
                break;
        }
        UpdateMenu(num);
    }

    /// <summary>
    /// Uses lastBookKeeperTab, so the product fetched must match the type of the tab currently open
    /// or the cast in UpdateMenu throws.
    /// </summary>
    private void OnShowIAPInfo(string id) //Sends info for the items the player should purchase
    {
        IAPProduct = WelbeVel.Singleton<WelbeVel.IAP.IAPManager>.Instance.GetProduct(id); //Goes and gets the info for the product the player selects
        updateIAPProduct = true;
        UpdateMenu(lastBookKeeperTab);
    }

    private void UpdateMenu(int num)
    {
        switch (num) //finds out what menu is opne
        {
            case 0: //ships screen
                if (IAPProduct != null)
                {
                    if (updateIAPProduct)
                    {
                        // The cast assumes IAPProduct is a ship product; the StartIAP order and
                        // the tab must agree.
                        ShipProduct = (BattleShip.IAP.ShipProduct)IAPProduct; //uploades the info for the new product
                    }
                    else
                    {
                        ShipProduct = LastShipProduct; //uses the info form the last preview if update is false
                    }
                    updateIAPProduct = false;
                }
                ShipInfo();
                break;
            case 1: //gems screen
                if (IAPProduct != null)
                {
                    if (updateIAPProduct)
                    {
                        IAPCurrenctyProduct = (BattleShip.IAP.IAPCurrencyProduct)IAPProduct; //uploades the info for the new product
                    }
                    else
                    {
                        IAPCurrenctyProduct = LastIAPCurrenctyProduct; //uses the info form the last preview if update is false
                    }
                    updateIAPProduct = false;
                }
                GemsInfo();
                break;
            case 2: //gold screen
                if (IAPProduct != null)
                {
                    if (updateIAPProduct)
                    {
                        HardCurrenctyProduct = (BattleShip.IAP.HardCurrencyProduct)IAPProduct; //uploades the info for the new product
                    }
                    else
                    {
                        HardCurrenctyProduct = LastHardCurrenctyProduct; //uses the info form the last preview if update is false
                    }
                    updateIAPProduct = false;
                }
                GoldInfo();
                break;
            case 3: //starterpacks screen
                if (IAPProduct != null)
                {
                    if (updateIAPProduct)
                    {
                        PackProduct = (BattleShip.IAP.StarterPackProduct)IAPProduct; //uploades the info for the new product
                    }
                    else
                    {
                        PackProduct = LastPackProduct; //uses the info form the last preview if update is false
                    }
                    updateIAPProduct = false;
                }
                PacksInfo();
                break;
            case 4: //chest screen
                if (IAPProduct != null)
                {
                    if (updateIAPProduct)
                    {
                        ChestProduct = (TreasureChestProduct)IAPProduct;
                    }
                    else
                    {
                        ChestProduct = LastChestProduct;
                    }
                    updateIAPProduct = false;
                }

                ChestsInfo();
                break;
        }
    }

    /// <summary>
    /// Gold is paid with in-game currency here; gems and other products go through the IAP manager;
    /// the chest tab buys nothing.
    /// </summary>
    public void PurchaseObject() //Checks what type of product the player is selecting and purchases the item they selected
    {
        if (CurrentPreview == IAPInfo.Gold) //player is buying gold
        {
            // LastHardCurrenctyProduct is set only once the gold tab has shown a product; before
            // that this throws.
            if (Singleton<Account>.Instance.IapCurrencyProperty.PurchaseItem(LastHardCurrenctyProduct.IAPCurrencyPrice, string.Empty))
            {
                Singleton<Account>.Instance.HardCurrencyProperty.AddCurrency(LastHardCurrenctyProduct.Amount);
                // Analytics are skipped in the editor and in test mode.
                if (!Application.isEditor && !Singleton<WelbeVel.IAP.IAPManager>.Instance.TestMode)
                {
                    AnalyticsManager.CreateEvent("GoldPacks", AnalyticsFacilitator.IAPLocation + ": Purchased " + LastHardCurrenctyProduct.Amount.ToString() + " Gold");
                }
            }
        }
        else if (CurrentPreview == IAPInfo.Gems) //player is buying gems
        {
            Singleton<WelbeVel.IAP.IAPManager>.Instance.BuyProduct(LastIAPCurrenctyProduct.ID);
        }
        else if (CurrentPreview != IAPInfo.Chests)//player is buying stuff besides gold and is not open the chests screen
        {
            WelbeVel.IAP.Products.IAPProduct product = CurrentPreview == IAPInfo.Ships ? (WelbeVel.IAP.Products.IAPProduct)LastShipProduct : LastPackProduct;
            if (!product.IsPurchased)
            {
                Singleton<WelbeVel.IAP.IAPManager>.Instance.BuyProduct(product.ID);
               // Disabled right after the request so the same non-consumable product is not bought
               // twice.
               PurchaseBtn.Interactable = false;
            }
        }
        
    }

    void ShipInfo()
    {
        //shows the information about the ship that the player selected
        if (ShipProduct != null)
        {
            if (!ShipProduct.IsPurchased)
            {
                PurchaseBtn.Interactable = true;
            }
            else
            {
                PurchaseBtn.Interactable = false;
            }

            Preview3D.gameObject.SetActive(true);
            LastShipProduct = ShipProduct;

            PreviewScreen(true, true);
            BonusPreviewScreen(false, false);

            PreviewText.text = ShipProduct.Description;
            PreviewTitle.text = ShipProduct.Titel;
            PreviewShipStatsObject.SetActive(true);

            Preview3D.Show3DObject(ShipProduct);
        }
    }

    void GemsInfo()
    {
        //show the gem pack information that the player selected
        if (IAPCurrenctyProduct != null)
        {
            PurchaseBtn.Interactable = true;
            LastIAPCurrenctyProduct = IAPCurrenctyProduct;

            PreviewScreen(true, false);
            BonusPreviewScreen(false, false);

            PreviewImage.sprite = IAPCurrenctyProduct.Sprite;
            PreviewText.text = IAPCurrenctyProduct.Description;
            PreviewPrice.text = IAPCurrenctyProduct.Price.ToString();
            PreviewTitle.text = IAPCurrenctyProduct.Titel;
        }
    }

    void GoldInfo()
    {
        //show the gold pack information that the player selected
        if (HardCurrenctyProduct != null)
        {
            PurchaseBtn.Interactable = true;
            LastHardCurrenctyProduct = HardCurrenctyProduct;

            PreviewScreen(true, false);
            BonusPreviewScreen(false, false);

            PreviewImage.sprite = HardCurrenctyProduct.Sprite;
            PreviewText.text = HardCurrenctyProduct.Description;
            PreviewPrice.text = HardCurrenctyProduct.Price.ToString();
            PreviewTitle.text = HardCurrenctyProduct.Titel;
        }
    }

    void PacksInfo()
    {
        //shows the pack information that the player selected
        if (PackProduct != null)
        {
            if (!PackProduct.IsPurchased)
            {
                PurchaseBtn.Interactable = true;
            }
            else
            {
                PurchaseBtn.Interactable = false;
            }

            LastPackProduct = PackProduct;
            PreviewScreen(true, false);
            BonusPreviewScreen(true, true);

            PreviewImage.sprite = PackProduct.Sprite;
            PreviewText.text = PackProduct.Description;
            PreviewPrice.text = PackProduct.Price.ToString();
            PreviewTitle.text = PackProduct.Titel;

			// Reuses the three-slot list when it has exactly three entries, else rebuilds it; Ammo
			// must have at least two entries.
			if(PackItemsAmount.Count == 3)
			{
				PackItemsAmount[0] = PackProduct.HardCurrency;
                PackItemsAmount[1] = PackProduct.Ammo[0].Amount;
                PackItemsAmount[2] = PackProduct.Ammo[1].Amount;
			}
			else
			{
				if(PackItemsAmount.Count > 0)
				{
					PackItemsAmount.Clear();
				}
				
				PackItemsAmount.Add(PackProduct.HardCurrency);
				PackItemsAmount.Add(PackProduct.Ammo[0].Amount);
				PackItemsAmount.Add(PackProduct.Ammo[1].Amount);
			}
            
            PreviewBonusOnlyText.text = "Contains:" + "\n" + "-" + PackItemsAmount[0] + " Gold" + "\n" + "-" + PackItemsAmount[1] + " Chainshot ammo" + "\n" + "-" + PackItemsAmount[2] + " Firecannon ammo";
            PackItems.SetActive(true);

            // PackValues must not have more than three entries, since PackItemsAmount holds three.
            for (int i = 0; i < PackValues.Count; i++)
            {
                PackValues[i].text = PackItemsAmount[i].ToString();
            }
        }
    }

    void ChestsInfo()
    {
        if (ChestProduct != null)
        {
            //show the chest information that the player selected
            PurchaseBtn.Interactable = true;

            Preview3D.gameObject.SetActive(true);
            LastChestProduct = ChestProduct;
            PreviewScreen(true, true);
            BonusPreviewScreen(false, false);

            PreviewText.text = ChestProduct.Description;
            PreviewTitle.text = ChestProduct.Titel;
            Preview3D.Show3DObject(ChestProduct);
        }
    }

#region image/text/icon Preview Toggles

    /// <summary>
    /// Switches between the 2D image with price and the 3D view without price; also hides ship
    /// stats and pack items on other tabs.
    /// </summary>
    void PreviewScreen(bool enable,bool show3DObject)
    {
        //enable the preview screen
        if (enable)
        {
            PreviewText.enabled = true;
            PreviewTitle.enabled = true;

            if (show3DObject)
            {
                PreviewImage.enabled = false;
                PreviewRawImage.enabled = true;
                PreviewPrice.enabled = false;

                Preview3D.gameObject.SetActive(true);
            }
            else
            {
                PreviewImage.enabled = true;
                PreviewRawImage.enabled = false;
                PreviewPrice.enabled = true;
                Preview3D.gameObject.SetActive(false);
            }
        }
        else
        {
            //disable all preview info
            PreviewImage.enabled = false;
            PreviewText.enabled = false;
            PreviewPrice.enabled = false;
            PreviewTitle.enabled = false;
            PreviewRawImage.enabled = false;
        }

        //adjust ship stats
        if (CurrentPreview != IAPInfo.Ships)
        {
            PreviewShipStatsObject.SetActive(false);
        }

        //adjust starter pack info
        if (CurrentPreview != IAPInfo.Packs)
        {
            PackItems.SetActive(false);
        }
    }

    /// <summary>
    /// textOnly shows just the plain bonus text; otherwise the bonus image and its text.
    /// </summary>
    void BonusPreviewScreen(bool enable, bool textOnly)
    {
        //enable the preview of the bonus info of a product
        if (enable)
        {
            PreviewBonusContainer.enabled = true;
            if (textOnly)
            {
                PreviewBonusOnlyText.enabled = true;
                PreviewBonusImage.enabled = false;
                PreviewBonusText.enabled = false;
            }
            else
            {
                PreviewBonusOnlyText.enabled = false;
                PreviewBonusImage.enabled = true;
                PreviewBonusText.enabled = true;
            }
        }
        else
        {
            //disable all bonus preview info
            PreviewBonusContainer.enabled = false;
            PreviewBonusImage.enabled = false;
            PreviewBonusText.enabled = false;
            PreviewBonusOnlyText.enabled = false;
        }
    }
#endregion
}
