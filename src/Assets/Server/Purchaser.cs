/*
 * Sells five consumable gold packs through Unity IAP and credits them to the player. Init starts
 * store setup only while no controller is stored; the store then calls OnInitialized,
 * ProcessPurchase or OnPurchaseFailed on this object. ProcessPurchase validates the receipt
 * locally, adds gold (25 % more while a discount is active), sends analytics and reports the
 * payment. Update shows the receipt panel on a later frame, using the payout field.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.Analytics;

// Deriving the Purchaser class from IStoreListener enables it to receive messages from Unity Purchasing.
public class Purchaser : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Store IDs registered with the builder and accepted by receipt validation.
    /// </summary>
    public static string kProductID80gold = "80gold";
    public static string kProductID500gold = "500gold";
    public static string kProductID1200gold = "1200gold";
    public static string kProductID2500gold = "2500gold";
    public static string kProductID6500gold = "6500gold";

    public static string kIOS80gold = "com.altano.wpg.80gold";
    public static string kIOS500gold = "com.altano.wpg.500gold";
    public static string kIOS1200gold = "com.altano.wpg.1200gold";
    public static string kIOS2500gold = "com.altano.wpg.2500gold";
    public static string kIOS6500gold = "com.altano.wpg.6500gold";

    public static string kUWP80gold = "com.altano.wpg.80gold";
    public static string kUWP500gold = "com.altano.wpg.500gold";
    public static string kUWP1200gold = "com.altano.wpg.1200gold";
    public static string kUWP2500gold = "com.altano.wpg.2500gold";
    public static string kUWP6500gold = "com.altano.wpg.6500gold";

    public static string platformIOS = "iOS";
    public static string platformAndroid = "Android";
    public static string platformUWP = "UWP";

    /// <summary>
    /// Static, so the initialized store outlives scene reloads and new Purchaser instances.
    /// </summary>
    private static IStoreController m_StoreController;          // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    private Player pl;
    private Shop savedCaller;

    /// <summary>
    /// Gold amount waiting to be shown by Update; 0 means nothing is pending.
    /// </summary>
    private int payout;
    public GameObject payoutPanel;

    private void Awake()
    {
        GlobalVars.iap = this;
    }

    public void Init()
    {
        if (m_StoreController == null)
        {
            // Begin to configure our connection to Purchasing
            InitializePurchasing();
        }

        // pl is cached here and read again in ProcessPurchase before any gold is granted.
        pl = GlobalVars.pl;
    }

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        // Only the five generic IDs are registered, all as consumables, so each pack can be bought
        // repeatedly.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        builder.AddProduct(kProductID80gold, ProductType.Consumable);
        builder.AddProduct(kProductID500gold, ProductType.Consumable);
        builder.AddProduct(kProductID1200gold, ProductType.Consumable);
        builder.AddProduct(kProductID2500gold, ProductType.Consumable);
        builder.AddProduct(kProductID6500gold, ProductType.Consumable);

        UnityPurchasing.Initialize(this, builder);
    }


    private bool IsInitialized()
    {
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable(Shop caller,string which)
    {
        BuyProductID(which);
    }

    /// <summary>
    /// Returns "n/a" until the store is initialized, and otherwise the store's localized price text
    /// for the product.
    /// </summary>
    public string GetPrice(string which)
    {
        string p = "n/a";
        if (m_StoreController != null)
        {
            p = m_StoreController.products.WithID(which).metadata.localizedPriceString;
        }
        return p;
    }

    private void BuyProductID(string productId)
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

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    /// <summary>
    /// Transactions delivered before the player has finished loading are completed without granting
    /// gold.
    /// </summary>
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        bool validatedPurchase = true; // Presume valid for platforms with no R.V.

        if (!GlobalVars.pl.loadFinished)
        {
            //this should catch older payments
            Debug.Log("Received old payment... completing.");
            return PurchaseProcessingResult.Complete;
        }

        // Every product ID in the receipt must be one of the five packs. A receipt that fails
        // verification throws IAPSecurityException and is marked invalid too.
        var validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.identifier);
        // On Google Play, result has a single product ID.
        // On Apple stores, receipts contain multiple products.
        try
        {
            var result = validator.Validate(args.purchasedProduct.receipt);

            foreach (IPurchaseReceipt productReceipt in result)
            {
                if (productReceipt.productID != kProductID80gold &&
                        productReceipt.productID != kProductID500gold &&
                        productReceipt.productID != kProductID1200gold &&
                        productReceipt.productID != kProductID2500gold &&
                        productReceipt.productID != kProductID6500gold)
                {
                    validatedPurchase = false;
                }
            }
        }
        catch (IAPSecurityException)
        {
            Debug.Log("Invalid receipt, not unlocking content");
            validatedPurchase = false;
        }

        // In the Windows editor, validation is overridden to valid.
        if (Application.platform == RuntimePlatform.WindowsEditor)
        {
            validatedPurchase = true;
        }

        bool discount = false;
        // Any non-zero paymentTimestamp on GlobalVars.hq turns on the 25 % bonus: 80 becomes 100,
        // 500 becomes 625, 1200 becomes 1500, 2500 becomes 3125 and 6500 becomes 8125.
        if (GlobalVars.hq.paymentTimestamp != 0)
        {
            discount = true;
        }

        // Event name such as "purchase_500gold", with valid and discount sent as "True" or
        // "False".
        string customEName = "purchase_" + args.purchasedProduct.definition.id;

        // Send any custom event
        var eventData = new Dictionary<string, object>();
        eventData.Add("valid", validatedPurchase.ToString());
        eventData.Add("discount", discount.ToString());
        Analytics.CustomEvent(customEName, eventData);

        // pl and the shop to refresh are read fresh here, before ChangeGold uses pl.
        pl = GlobalVars.pl;
        savedCaller = GlobalVars.currentShop;

        string goldToPay = string.Empty;
        string discountToPay = "0";
        string store = string.Empty;
        // store is always reported as Android.
        store = platformAndroid;

        if (validatedPurchase == true && String.Equals(args.purchasedProduct.definition.id, kProductID80gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            if (discount)
            {
                ChangeGold(100);
                goldToPay = "100";
                discountToPay = "25";
                payout = 100;
            }
            else
            {
                ChangeGold(80);
                goldToPay = "80";
                payout = 80;
            }

            if (savedCaller != null)
            {
                savedCaller.RefreshResources();
            }
        }else if (validatedPurchase == true && String.Equals(args.purchasedProduct.definition.id, kProductID500gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            // A shop offer whose timestamp still lies in the future is used up by the 500 pack.
            // The timestamp is set to 2, and a daily gold bonus of 10 starts with a "goldbonus"
            // event of 86400 s (one day). The discount label becomes "goldbonus", or "goldbonus25"
            // together with the 25 % bonus.
            if(GlobalVars.dm.data.playerD.shopOfferTimestamp - System.DateTime.Now.Ticks > 0)
            {
                GlobalVars.dm.data.playerD.shopOfferTimestamp = 2;
                GlobalVars.dm.data.playerD.dailyGoldBonus = 10;
                GlobalVars.eh.AddBaseEvent("goldbonus", System.DateTime.Now.Ticks, 86400);
                discountToPay = "goldbonus";
            }
            if (discount)
            {
                goldToPay = "625";
                if (discountToPay == "goldbonus")
                {
                    discountToPay = "goldbonus25";
                }else
                {
                    discountToPay = "25"; 
                }
                ChangeGold(625);
                payout = 625;
            }
            else
            {
                goldToPay = "500";
                ChangeGold(500);
                payout = 500;
            }

            if (savedCaller != null)
            {
                savedCaller.RefreshResources();
            }
        }else if (validatedPurchase == true && String.Equals(args.purchasedProduct.definition.id, kProductID1200gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            if (discount)
            {
                ChangeGold(1500);
                goldToPay = "1500";
                discountToPay = "25";
                payout = 1500;
            }
            else
            {
                ChangeGold(1200);
                goldToPay = "1200";
                payout = 1200;
            }

            if (savedCaller != null)
            {
                savedCaller.RefreshResources();
            }
        }else if (validatedPurchase == true && String.Equals(args.purchasedProduct.definition.id, kProductID2500gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            if (discount)
            {
                ChangeGold(3125);
                goldToPay = "3125";
                discountToPay = "25";
                payout = 3125;
            }
            else
            {
                ChangeGold(2500);
                goldToPay = "2500";
                payout = 2500;
            }

            if (savedCaller != null)
            {
                savedCaller.RefreshResources();
            }
        }else if (validatedPurchase == true && String.Equals(args.purchasedProduct.definition.id, kProductID6500gold, StringComparison.Ordinal))
        {
            Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));
            if (discount)
            {
                ChangeGold(8125);
                discountToPay = "25";
                goldToPay = "8125";
                payout = 8125;
            }
            else
            {
                ChangeGold(6500);
                goldToPay = "6500";
                payout = 6500;
            }

            if (savedCaller != null)
            {
                savedCaller.RefreshResources();
            }
        }

        // Only valid purchases are sent to the server log, with gold amount, discount label, price
        // text and the raw receipt.
        if (validatedPurchase)
        {
            StartCoroutine(GlobalVars.com.LogPayment(goldToPay, discountToPay, args.purchasedProduct.metadata.localizedPriceString, store, args.purchasedProduct.receipt));
        }else
        {
            Debug.Log(string.Format("ProcessPurchase: FAIL. Unrecognized product: '{0}'", args.purchasedProduct.definition.id));
        }

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
    }

    /// <summary>
    /// With no object named "Player" in the scene, gold goes straight into the save data and is
    /// mirrored to PlayerPrefs "gold". Otherwise it goes through Player.ChangeGold.
    /// </summary>
    private void ChangeGold(int amount)
    {
        if (GameObject.Find("Player") == null)
        {
            GlobalVars.dm.data.playerD.gold += amount;
            PlayerPrefs.SetInt("gold", GlobalVars.dm.data.playerD.gold);
        }else 
        {
            pl.ChangeGold(amount);
        }
    }

    /// <summary>
    /// Shows the receipt panel for the amount set in ProcessPurchase, with a TextMeshPro gold
    /// sprite tag and N0 formatting (6500 becomes "6,500" in English cultures). It then clears
    /// payout so each purchase shows one panel.
    /// </summary>
    private void Update()
    {
        if(payout != 0)
        {
            GameObject g = Instantiate(payoutPanel);
            g.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = Loca.GetString("shop.receipt") + " <sprite name=\":gold:\">" + payout.ToString("N0");
            payout = 0;
        }
    }
}
