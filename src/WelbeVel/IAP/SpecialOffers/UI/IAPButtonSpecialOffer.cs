/*
 * Drives a shop button that normally shows a fixed DefaultProduct. Whenever an offer for the same
 * product group becomes active, it switches to that offer's product and shows its discount, a
 * countdown, and, as default price, the price of the group's most expensive product. Offers are
 * followed through their OnNewOffer events, subscribed in OnEnable and SetButtonState(true) and
 * removed in OnDisable, SetButtonState(false) and OnDestroy, and each subscription is followed by
 * an immediate check of the offer's current state. While SpecialOfferBase.SpecialOffersBlocked is
 * set, Awake, OnEnable and Start deactivate the object instead, and a coroutine that restarts
 * itself refreshes the countdown each second.
 */
using System;
using System.Collections;
using System.Text;
using MissionMap;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using WelbeVel.Analytics;
using WelbeVel.IAP.Products;
using WelbeVel.IAP.SpecialOffers;
using WelbeVel.IAP.UI;

namespace WelbeVel.IAP.SpecialOffers.UI
{
  public class IAPButtonSpecialOffer : IAPButtonDefault
  {
    [Header("Special Offer Information")]
    public bool ShowDefaultOffer;
    [Space]
    public Text TimerText;
    public GameObject TimerObject;
    [Space]
    public Text DefaultPrice;
    public GameObject DefaultPriceGameObject;
    public Text DiscountText;
    public GameObject DiscountGameObject;
    /// <summary>
    /// The offer currently shown, or null while the default product is shown. It is set in
    /// OnSpecialOffer and read by SetSpecialOfferInformation and the timer.
    /// </summary>
    protected SpecialOfferBase currentSpecialOffer;
    protected DateTime OfferEndTime;
    /// <summary>
    /// The product assigned through SetProduct, which the button returns to when an offer ends.
    /// </summary>
    protected DefaultProduct defaultProduct;
    protected StringBuilder stringBuilder;
    protected IEnumerator updateTimerText;
    /// <summary>
    /// True only between an unblocked OnEnable and the next OnDisable.
    /// </summary>
    private bool enableSubscribed;

    protected override void Awake()
    {
      if (SpecialOfferBase.SpecialOffersBlocked)
      {
        gameObject.SetActive(false);
      }
      else
      {
        base.Awake();
        // A capacity of 10 holds the eight-character HH:MM:SS countdown without growing.
        this.stringBuilder = new StringBuilder(10);
      }
    }

    protected override void OnEnable()
    {
      if (SpecialOfferBase.SpecialOffersBlocked)
      {
        gameObject.SetActive(false);
      }
      else
      {
        base.OnEnable();
        if (DiscountGameObject != null)
          DiscountGameObject.SetActive(false);
        // A purchased product shows only its default information and does not start following
        // offers here.
        if (this.defaultProduct != null && this.defaultProduct.IsPurchased)
        {
          this.SetSpecialOfferInformation(false);
        }
        else
        {
          SpecialOfferBase[] specialOffers = Singleton<IAPManager>.Instance.GetSpecialOffers();
          if (specialOffers != null)
          {
            foreach (SpecialOfferBase specialOffferBase in specialOffers)
            {
              specialOffferBase.OnNewOffer += new SpecialOfferBase.OfferEventHandler(this.OnSpecialOffer);
              // Checking each offer right after subscribing shows an offer that is already
              // running, without waiting for its next OnNewOffer event.
              this.OnSpecialOffer(specialOffferBase, specialOffferBase.IsSpecialOffer);
            }
          }
          AnalyticsManager.CreateEvent(AnalyticsEventType.PresentOffer, ProductId);
        }
        MissionMapEvents.OpenMenu();
        EventManager.OnTurnOffSpecialOffers += new EventManager.Event(EventManager_OnTurnOffSpecialOffers);
        // Escape deactivates this object, and OnDisable removes the registration again.
        Singleton<EscapeHandler>.Instance.Register(0, () => this.gameObject.SetActive(false));
        this.enableSubscribed = true;
        if (this.updateTimerText != null)
          this.StartCoroutine(this.updateTimerText = this.UpdateTimerText());
      }
    }


    protected override void OnDisable()
    {
      // Must mirror OnEnable: when it was blocked nothing was subscribed or registered, so nothing
      // is removed.
      if (!this.enableSubscribed)
        return;
      this.enableSubscribed = false;
      base.OnDisable();
      SpecialOfferBase[] specialOffers = Singleton<IAPManager>.Instance.GetSpecialOffers();
      if (specialOffers != null)
      {
        foreach (SpecialOfferBase specialOffferBase in specialOffers)
          specialOffferBase.OnNewOffer -= new SpecialOfferBase.OfferEventHandler(this.OnSpecialOffer);
      }
      MissionMapEvents.CloseMenu();
      EventManager.OnTurnOffSpecialOffers -= new EventManager.Event(this.EventManager_OnTurnOffSpecialOffers);
      Singleton<EscapeHandler>.Instance.UnRegister(0, false);
    }

    protected override void Start()
    {
      if (SpecialOfferBase.SpecialOffersBlocked)
      {
        gameObject.SetActive(false);
      }
      else
      {
        base.Start();
        // The coroutine restarts itself each second, so this start keeps the countdown running
        // while the object is active; OnEnable starts it again after a deactivation.
        this.StartCoroutine(this.updateTimerText = this.UpdateTimerText());
      }
    }

    public override void SetProduct(string id)
    {
      if (this.IAPProduct != null)
        this.SetButtonState(false);
      this.ProductId = id;
      // An empty id stops here after the previous product's button state was turned off, so
      // IAPProduct keeps its old value.
      if (id == string.Empty)
        return;
      this.IAPProduct = Singleton<IAPManager>.Instance.GetProduct(id);
      // A null product stays null, but a product of another IAPProduct type makes this explicit
      // cast throw InvalidCastException.
      this.defaultProduct = (DefaultProduct) this.IAPProduct;
      this.SetSpecialOfferInformation(false);
      if (this.IAPProduct != null)
      {
        this.SetButtonInfo();
        // Passing true also subscribes to offers and to IAPManager.OnPurchase through
        // SetButtonState.
        this.SetButtonState(!this.IAPProduct.IsPurchased && this.IAPProduct != null);
      }
    }

    private void EventManager_OnTurnOffSpecialOffers()
    {
      // Unity's overloaded comparison treats a destroyed object as null, so a destroyed button
      // ignores the event.
      if (!(this.gameObject != null))
        return;
      this.gameObject.SetActive(false);
    }

    public override void SetProduct(IAPProduct product)
    {
      if (this.IAPProduct != null)
        this.SetButtonState(false);
      this.ProductId = product.ID;
      this.IAPProduct = product;
      this.defaultProduct = (DefaultProduct) this.IAPProduct;
      this.SetSpecialOfferInformation(false);
      if (this.IAPProduct != null)
      {
        this.SetButtonInfo();
        this.SetButtonState(!this.IAPProduct.IsPurchased && this.IAPProduct != null);
      }
    }

    protected override void SetButtonInfo()
    {
      base.SetButtonInfo();
      if (this.defaultProduct != null && this.DefaultPrice != null)
      {
        // The price arrives through a metadata callback, which DefaultProduct may call again once
        // store data is linked.
        IAPProduct mostExpensiveIap = this.GetMostExpensiveIAP(this.defaultProduct.ProductGroup);
        if (mostExpensiveIap != null && this.DefaultPrice != null)
          mostExpensiveIap.GetProductMetadata(meta => this.DefaultPrice.text = meta.localizedPriceString);
      }
    }

    /// <summary>
    /// Compares the inspector Price field, not store prices. It starts from 0 and uses a strict
    /// comparison, so products priced 0 or less are never chosen and the first of equal prices
    /// wins; for example, prices 1.99, 4.99 and 4.99 pick the first 4.99 product. It returns null
    /// when no DefaultProduct in the group has a positive price.
    /// </summary>
    protected DefaultProduct GetMostExpensiveIAP(string groupName)
    {
      IAPProduct[] productGroup = Singleton<IAPManager>.Instance.GetProductGroup(groupName);
      DefaultProduct defaultProduct = null;
      float num = 0.0f;
      foreach (IAPProduct iapProduct in productGroup)
      {
        DefaultProduct defaultProduct1 = iapProduct as DefaultProduct;
        if (!(defaultProduct1 == null) && (double) defaultProduct1.Price > (double) num)
        {
          num = defaultProduct1.Price;
          defaultProduct = defaultProduct1;
        }
      }
      return defaultProduct;
    }

    /// <summary>
    /// Handles two cases. If this offer is the one shown and it ended or has no product, the button
    /// goes back to the default product. Otherwise, an active offer whose product is in the same
    /// non-empty group as the default product replaces it. For example, with the default in group
    /// A, an active offer for a group A product is shown, and when that offer later reports false
    /// the default returns.
    /// </summary>
    protected virtual void OnSpecialOffer(SpecialOfferBase specialOffer, bool isSpecialOffer)
    {
      IAPProduct product = specialOffer.GetProduct();
      if (this.currentSpecialOffer != null && this.currentSpecialOffer == specialOffer && (product == null || !isSpecialOffer))
      {
        this.IAPProduct = this.defaultProduct;
        this.SetSpecialOfferInformation(false);
        this.SetButtonInfo();
        this.currentSpecialOffer = null;
      }
      else
      {
        // Ignores an offer without a product, a button without a default product, or a product
        // with an empty group.
        if (product == null || this.defaultProduct == null || !(product.ProductGroup != string.Empty))
          return;
        if (product.ProductGroup == this.defaultProduct.ProductGroup && isSpecialOffer)
        {
          this.IAPProduct = product;
          // currentSpecialOffer must be set before SetSpecialOfferInformation(true), which reads
          // its product and end time.
          this.currentSpecialOffer = specialOffer;
          this.SetSpecialOfferInformation(true);
          this.currentSpecialOffer = specialOffer;
        }
      }
    }

    protected virtual void SetSpecialOfferInformation(bool isSpecialOffer)
    {
      if (DiscountGameObject != null)
      {
        DiscountGameObject.SetActive(isSpecialOffer);
      }

      if (this.TimerObject != null)
      {
        this.TimerObject.SetActive(isSpecialOffer);
      }

      if (DefaultPriceGameObject != null)
      {
        this.DefaultPriceGameObject.SetActive(isSpecialOffer);
      }

      IAPProduct iapProduct;
      if (isSpecialOffer)
      {
        iapProduct = this.currentSpecialOffer.GetProduct();
      }
      else
      {
        iapProduct = this.defaultProduct;
      }

      // If the offer's product is not a DefaultProduct, this explicit cast throws
      // InvalidCastException.
      DefaultProduct defaultProduct = (DefaultProduct) iapProduct;

      if (isSpecialOffer)
      {
        if (this.currentSpecialOffer != null)
        {
          this.OfferEndTime = this.currentSpecialOffer.GetEndTime();
        }

        if (defaultProduct != null)
        {
          defaultProduct.GetProductMetadata(new System.Action<ProductMetadata>(this.SetProductInfo));
          // A purchased offer product leaves the button visible but not interactable.
          this.button.Interactable = !iapProduct.IsPurchased;
          if (this.Image != null && defaultProduct.Sprite != null)
          {
            this.Image.sprite = defaultProduct.Sprite;
          }
        }

        string discountText = string.Empty;

        // DiscountText changes only when IAPUtility reports a discount; otherwise it keeps its
        // previous text.
        if (this.DiscountText != null && IAPUtility.GetSpecialOfferDiscount(this.IAPProduct, out discountText))
        {
          this.DiscountText.text = discountText;
        }
      }
      else if (defaultProduct != null)
      {
        defaultProduct.GetProductMetadata(new System.Action<ProductMetadata>(this.SetProductInfo));
        if (this.Image != null && defaultProduct.Sprite != null)
        {
          this.Image.sprite = defaultProduct.Sprite;
        }
      }
    }

    public override void ProductPurchase()
    {
      base.ProductPurchase();
      // After a purchase, the offer widgets are hidden and the default product's information is
      // shown again.
      this.SetSpecialOfferInformation(false);
    }

    public override void SetButtonState(bool value)
    {
      // Other ProductPurchaseState values change neither the object's activity nor its
      // interactability.
      switch (this.ProductPurchaseState)
      {
        case IAPButton.ButtonState.DisableObject:
          this.gameObject.SetActive(value);
          break;
        case IAPButton.ButtonState.DisableInteractable:
          this.button.Interactable = value;
          break;
      }
      if (value)
      {
        foreach (SpecialOfferBase specialOffer in Singleton<IAPManager>.Instance.GetSpecialOffers())
        {
          specialOffer.OnNewOffer += new SpecialOfferBase.OfferEventHandler(this.OnSpecialOffer);
          this.OnSpecialOffer(specialOffer, specialOffer.IsSpecialOffer);
        }
        Singleton<IAPManager>.Instance.OnPurchase.AddListener(new UnityEngine.Events.UnityAction<IAPProduct>(this.OnProductPurchase));
      }
      else
      {
        // The -= and RemoveListener calls work with freshly created delegates because delegates
        // for the same method and target compare equal.
        foreach (SpecialOfferBase specialOffer in Singleton<IAPManager>.Instance.GetSpecialOffers())
          specialOffer.OnNewOffer -= new SpecialOfferBase.OfferEventHandler(this.OnSpecialOffer);
        Singleton<IAPManager>.Instance.OnPurchase.RemoveListener(new UnityEngine.Events.UnityAction<IAPProduct>(this.OnProductPurchase));
      }
    }

    protected IEnumerator UpdateTimerText()
    {
      if (this.TimerText != null && this.currentSpecialOffer != null)
      {
        // Time left is clamped at zero once the offer has ended. Only Hours, not TotalHours, is
        // printed, so for example 1 day 2 h 5 min 9 s shows as 02:05:09.
        TimeSpan timeSpan = this.OfferEndTime.Subtract(DateTime.UtcNow);
        if (timeSpan.Ticks < 0L)
          timeSpan = new TimeSpan();
        this.stringBuilder.Length = 0;
        this.stringBuilder.AppendFormat("{0:D2}:{1:D2}:{2:D2}", timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
        this.SetTimeText(this.stringBuilder.ToString());
      }
      // A realtime wait keeps the countdown running while Time.timeScale is 0. The new coroutine
      // replaces this one, and Unity stops it when the object is deactivated.
      yield return new WaitForSecondsRealtime(1f);
      this.StartCoroutine(this.updateTimerText = this.UpdateTimerText());
    }

    protected virtual void SetTimeText(string time)
    {
      if (!(this.TimerText != null))
        return;
      this.TimerText.text = time;
    }

    public override void OnDestroy()
    {
      base.OnDestroy();
      // Removes this button's OnNewOffer handler from every offer so the offers do not keep
      // calling a destroyed button.
      SpecialOfferBase[] specialOffers = Singleton<IAPManager>.Instance.GetSpecialOffers();
      if (specialOffers == null)
        return;
      foreach (SpecialOfferBase specialOffferBase in specialOffers)
        specialOffferBase.OnNewOffer -= new SpecialOfferBase.OfferEventHandler(this.OnSpecialOffer);
    }
  }
}
