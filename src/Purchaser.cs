/*
 * Sells coin, gem, pack and no-ads products through Unity IAP and shows the shop canvas. Awake
 * publishes the instance as a static singleton that survives scene loads. Start begins store
 * initialization, and OnInitialized keeps the controller and extension provider in static fields
 * and fills the price labels. Buy methods route through BuyProductID, and the store answers
 * through ProcessPurchase, which grants currency by product id, saves, and closes the shop. A
 * oneTime flag switches the canvas between the regular frame and a one-time offer frame and makes
 * Dismiss ask for confirmation before closing.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// These ids are registered with the store builder and matched in ProcessPurchase with an
    /// ordinal comparison, so they must agree exactly, case included.
    /// </summary>
    public static string kProductIDNoAds = "torrinex_gunsroyale_noads";
    public static string kProductIDCoins1 = "torrinex_gunsroyale_coins1";
    public static string kProductIDCoins2 = "torrinex_gunsroyale_coins2";
    public static string kProductIDCoins3 = "torrinex_gunsroyale_coins3";

    public static string kProductIDGems1 = "torrinex_gunsroyale_gems1";
    public static string kProductIDGems2 = "torrinex_gunsroyale_gems2";
    public static string kProductIDGems3 = "torrinex_gunsroyale_gems3";

    public static string kProductIDPack1 = "torrinex_gunsroyale_pack1";
    public static string kProductIDPack2 = "torrinex_gunsroyale_pack2";
    public static string kProductIDPack3 = "torrinex_gunsroyale_pack3";

    /// <summary>
    /// Static, so a Purchaser created later sees an existing connection and its Start skips
    /// initializing again.
    /// </summary>
    private static IStoreController m_StoreController;          // Reference to the Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // Reference to store-specific Purchasing subsystems.

    public Text coins1Text;
    public Text coins2Text;
    public Text coins3Text;

    public Text gems1Text;
    public Text gems2Text;
    public Text gems3Text;

    public Text pack1Text;
    public Text pack2Text;
    public Text pack3Text;

    [SerializeField] GameObject canvas;
    [SerializeField] GameObject coinGroup;
    [SerializeField] GameObject gemGroup;
    [SerializeField] GameObject freeGemsButton;

    [SerializeField] GameObject regularFrame;
    [SerializeField] GameObject oneTimeFrame;
    [SerializeField] GameObject confirmFrame;
    [SerializeField] GameObject offer1;
    [SerializeField] GameObject offer2;
    [SerializeField] GameObject offer3;
    [SerializeField] GameObject offerDismiss;
    /// <summary>
    /// True while a one-time offer is on screen; ShowCanvas uses it to pick the frame, and Dismiss
    /// uses it to require a confirmation step.
    /// </summary>
    bool oneTime;
    /// <summary>
    /// Holds the most recent instance whose Awake ran; if a second Purchaser loads, it replaces the
    /// first here.
    /// </summary>
    public static Purchaser purchaser;
    
    void Awake()
    {
        DontDestroyOnLoad(this.gameObject);
        purchaser = this;
    }

    /// <summary>
    /// Returns null until some Purchaser's Awake has run.
    /// </summary>
    public static Purchaser Instance()
    {
        return purchaser;
    }

    public void ShowCoins()
    {
        coinGroup.SetActive(true);
        gemGroup.SetActive(false);
        ShowCanvas();
    }

    /// <summary>
    /// The free-gems button appears only when the timer allows rewarded ads and a rewarded video is
    /// also available; this check runs again each time the gem page opens.
    /// </summary>
    public void ShowGems()
    {
        coinGroup.SetActive(false);
        gemGroup.SetActive(true);
        ShowCanvas();
        if (TorrinexTimer.Instance().RewardedAdsAvailable() && AdController.Instance().IsRewardedVideoAvailable())
        {
            freeGemsButton.SetActive(true);
        }
        else
        {
            freeGemsButton.SetActive(false);
        }
    }

    public void ShowCanvas()
    {
        // ShowCanvas doesn't choose between coins and gems; callers set coinGroup and gemGroup
        // before calling it.
        SoundManager.PlayMenuSoundStatic(true);
        if (oneTime)
        {
            regularFrame.SetActive(false);
            oneTimeFrame.SetActive(true);
        }
        else
        {
            regularFrame.SetActive(true);
            oneTimeFrame.SetActive(false);
        }
        canvas.SetActive(true);
    }

    public void ShowOneTime()
    {
        // iapOffer counts the one-time offers already shown: at 0, offer1 appears after more than
        // 6 matches; at 1, offer2 after more than 25; at 2, offer3 after more than 50. For
        // example, iapOffer 1 with 30 matches shows offer2 and stores 2, and at 3 or more nothing
        // appears.
        int nextOfferNum = PlayerPrefs.GetInt("iapOffer", 0);
        if (nextOfferNum == 2 && GameController.matchesRun > 50)
        {
            offer3.SetActive(true);
        }
        else if (nextOfferNum == 1 && GameController.matchesRun > 25)
        {
            offer2.SetActive(true);
        }
        else if (nextOfferNum == 0 && GameController.matchesRun > 6)
        {
            offer1.SetActive(true);
        }
        else
        {
            // No offer is due, so oneTime and the counter stay unchanged and the canvas stays
            // closed.
            return;
        }
        oneTime = true;
        // The counter advances as soon as an offer is displayed, whether or not it is bought, so
        // the next call looks for the following offer.
        PlayerPrefs.SetInt("iapOffer", nextOfferNum + 1);
        offerDismiss.SetActive(false);
        ShowCanvas();
    }

    public void Dismiss()
    {
        // During a one-time offer, the first Dismiss only opens the confirmation frame and a
        // second call while that frame is open closes the canvas; outside an offer, the canvas
        // closes at once.
        if (oneTime && !confirmFrame.activeSelf)
        {
            confirmFrame.SetActive(true);
            SoundManager.PlayMenuSoundStatic(true);
        }
        else if (oneTime && confirmFrame.activeSelf)
        {
            canvas.SetActive(false);
            oneTime = false;
            SoundManager.PlayMenuSoundStatic(false);
        }
        else
        {
            canvas.SetActive(false);
            oneTime = false;
            SoundManager.PlayMenuSoundStatic(false);
        }

        // Runs on every Dismiss, including the first step that only opens the confirmation frame.
        GameController.Save();
    }


    void Start()
    {
        oneTime = false;
        // The confirmation frame starts hidden, so the first Dismiss during an offer always asks
        // for confirmation before closing.
        confirmFrame.SetActive(false);
        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }
    }


    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized())
        {
            // ... we are done here.
            return;
        }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier.
        builder.AddProduct(kProductIDCoins1, ProductType.Consumable);
        builder.AddProduct(kProductIDCoins2, ProductType.Consumable);
        builder.AddProduct(kProductIDCoins3, ProductType.Consumable);

        builder.AddProduct(kProductIDGems1, ProductType.Consumable);
        builder.AddProduct(kProductIDGems2, ProductType.Consumable);
        builder.AddProduct(kProductIDGems3, ProductType.Consumable);

        // Packs and no-ads are NonConsumable. RestorePurchases can bring back purchases of this
        // type, and restored products arrive through ProcessPurchase like new ones.
        builder.AddProduct(kProductIDPack1, ProductType.NonConsumable);
        builder.AddProduct(kProductIDPack2, ProductType.NonConsumable);
        builder.AddProduct(kProductIDPack3, ProductType.NonConsumable);
        builder.AddProduct(kProductIDNoAds, ProductType.NonConsumable);

        // Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }

    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    // Coins
    public void BuyCoins1()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDCoins1);
    }


    public void BuyCoins2()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDCoins2);
    }


    public void BuyCoins3()
    {
        // Buy the consumable product using its general identifier. Expect a response either
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDCoins3);
    }


    // Gems
    public void BuyGems1()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDGems1);
    }


    public void BuyGems2()
    {
        // Buy the consumable product using its general identifier. Expect a response either
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDGems2);
    }


    public void BuyGems3()
    {
        // Buy the consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDGems3);
    }

    // Packs
    public void BuyPack1()
    {
        // Buy the non-consumable product using its general identifier. Expect a response either 
        // through ProcessPurchase or OnPurchaseFailed asynchronously.
        BuyProductID(kProductIDPack1);
    }


    public void BuyPack2()
    {

        BuyProductID(kProductIDPack2);
    }


    public void BuyPack3()
    {
        BuyProductID(kProductIDPack3);
    }

    public void BuyNoAds()
    {
        BuyProductID(kProductIDNoAds);
    }

    /// <summary>
    /// No product is registered for this method, and its body is empty.
    /// </summary>
    public void BuySubscription()
    {
    }


    /// <summary>
    /// When the store isn't initialized, or the id is unknown or not available, this method only
    /// logs. Neither ProcessPurchase nor OnPurchaseFailed is called then, so the open shop gets no
    /// sign that nothing happened.
    /// </summary>
    void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing 
            // system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed 
                // asynchronously.
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or 
            // retrying initiailization.
            Debug.Log("BuyProductID FAIL. Not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google. 
    // Apple currently requires explicit purchase restoration for IAP, conditionally displaying a password prompt.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            Debug.Log("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Each label shows the store's localized price text for its product; the no-ads product
        // has no label.
        coins1Text.text = controller.products.WithID(kProductIDCoins1).metadata.localizedPriceString;
        coins2Text.text = controller.products.WithID(kProductIDCoins2).metadata.localizedPriceString;
        coins3Text.text = controller.products.WithID(kProductIDCoins3).metadata.localizedPriceString;

        gems1Text.text = controller.products.WithID(kProductIDGems1).metadata.localizedPriceString;
        gems2Text.text = controller.products.WithID(kProductIDGems2).metadata.localizedPriceString;
        gems3Text.text = controller.products.WithID(kProductIDGems3).metadata.localizedPriceString;

        pack1Text.text = controller.products.WithID(kProductIDPack1).metadata.localizedPriceString;
        pack2Text.text = controller.products.WithID(kProductIDPack2).metadata.localizedPriceString;
        pack3Text.text = controller.products.WithID(kProductIDPack3).metadata.localizedPriceString;

    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
        // The chained assignment sets all nine price labels to "---", so the shop never shows a
        // price the store didn't supply.
        pack3Text.text = pack2Text.text = pack1Text.text = gems3Text.text = gems2Text.text = gems1Text.text = coins3Text.text = coins2Text.text = coins1Text.text = "---";
    }


    /// <summary>
    /// Matches the purchased id exactly against each product. An id that matches no branch grants
    /// nothing but still runs the save, sound, dismiss and UI refresh, and returns Complete.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        if (String.Equals(args.purchasedProduct.definition.id, kProductIDCoins1, StringComparison.Ordinal))
        {
            // The consumable item has been successfully purchased, add the coins to the player's balance.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Coin tiers grant 300, 1200 and 4000. The same amount is passed as text to the
            // localized string gr_77 for the confirmation window.
            GameController.GetCoins(300);
            // CheckCoins runs only after grants that include coins; the gem-only branches skip it.
            MenuCharacter.Instance().CheckCoins();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_77", false, "300"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDCoins2, StringComparison.Ordinal))
        {
            // The consumable item has been successfully purchased, add the coins to the player's balance.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameController.GetCoins(1200);
            MenuCharacter.Instance().CheckCoins();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_77", false, "1200"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDCoins3, StringComparison.Ordinal))
        {
            // The consumable item has been successfully purchased, add the coins to the player's balance.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameController.GetCoins(4000);
            MenuCharacter.Instance().CheckCoins();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_77", false, "4000"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGems1, StringComparison.Ordinal))
        {
            // The consumable item has been successfully purchased, add the gems to the player's balance.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Gem tiers grant 30, 150 and 400, and the confirmation window shows the amount
            // through gr_190.
            GameController.GetGems(30);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, "30"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGems2, StringComparison.Ordinal))
        {
            // The consumable item has been successfully purchased, add the gems to the player's balance.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameController.GetGems(150);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, "150"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDGems3, StringComparison.Ordinal))
        {
            // The consumable item has been successfully purchased, add the gems to the player's balance.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameController.GetGems(400);
            ConfirmationWindow.Instance().Open(Localizer.String("gr_190", false, "400"));
        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDPack1, StringComparison.Ordinal))
        {
            // The non-consumable item has been successfully purchased, grant this item to the player.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // Each pack grants gems and coins and also calls NoAdsPurchased: Pack1 gives 10 gems
            // and 300 coins, Pack2 60 and 300, Pack3 200 and 600. gr_191 receives the gem count
            // first, then the coin count.
            GameController.GetGems(10);
            GameController.GetCoins(300);
            MenuCharacter.Instance().CheckCoins();
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_191", false, "10", "300"));

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDPack2, StringComparison.Ordinal))
        {
            // The non-consumable item has been successfully purchased, grant this item to the player.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameController.GetGems(60);
            GameController.GetCoins(300);
            MenuCharacter.Instance().CheckCoins();
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_191", false, "60", "300"));

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDPack3, StringComparison.Ordinal))
        {
            // The non-consumable item has been successfully purchased, grant this item to the player.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            GameController.GetGems(200);
            GameController.GetCoins(600);
            MenuCharacter.Instance().CheckCoins();
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_191", false, "200", "600"));

        }
        else if (String.Equals(args.purchasedProduct.definition.id, kProductIDNoAds, StringComparison.Ordinal))
        {
            // The non-consumable item has been successfully purchased, grant this item to the player.
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // The no-ads product grants no currency; it calls NoAdsPurchased and shows gr_192 with
            // no amount.
            AdController.Instance().NoAdsPurchased();
            ConfirmationWindow.Instance().Open(Localizer.String("gr_192", false));
        }


        // Saving before returning Complete stores the new balance, because Complete tells the
        // store this purchase needs no further delivery.
        GameController.Save();
        SoundManager.PlaySound2D(GameSound.Menu_Coin_ChaChing, 1.0f);
        // Clearing oneTime first sends Dismiss down its immediate-close path, so a purchase made
        // from a one-time offer closes the shop without the confirmation frame.
        oneTime = false;
        Dismiss();
        // The currency display refreshes last, after Dismiss has already closed the canvas.
        CurrencyUI.Instance().UpdateUI();

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }


    /// <summary>
    /// Only logs the store-specific id and reason. The shop stays open and nothing is granted.
    /// </summary>
    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));
    }
}
