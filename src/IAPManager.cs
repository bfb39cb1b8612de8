using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;
using GameSparks.Core;
using UnityEngine.Purchasing.Extension;

/// <summary>
/// Registers the shop's gold packs as consumables with Unity IAP. Gold is credited only after the
/// game server accepts the store receipt.
/// </summary>
public class IAPManager : MonoBehaviour, IStoreListener
{
    /// <summary>
    /// Static, so the store connection is shared. Awake clears it, so each new IAPManager
    /// initializes purchasing again in Start.
    /// </summary>
    private static IStoreController m_StoreController;

    private static IExtensionProvider m_StoreExtensionProvider;

    Action<string> m_productBuyCallback;

    /// <summary>
    /// Only one buy callback is held at a time. A second BuyProductID call replaces the first
    /// before its result arrives.
    /// </summary>
    Action<string> ProductBuyCallback
    {
        get { return m_productBuyCallback; }
        set
        {
            m_productBuyCallback = value;
            Debug.Log("set " + m_productBuyCallback);
        }
    }
    #region MonoBehavior Callbacks
    void Awake()
    {
        m_StoreController = null;
        m_StoreExtensionProvider = null;
    }

    void Start()
    {
        Debug.Log("IAPManager ------------------------------");
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }
    #endregion

    public void InitializePurchasing()
    {
        if (IsInitialized())
        {
            return;
        }

        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Only packs in ShopManager's list are registered, so that list must be filled before
        // Start runs.
        foreach (var item in ShopManager.Instance.GoldPacksList)
        {
            builder.AddProduct(item.StoreIAPID, ProductType.Consumable);
        }

        UnityPurchasing.Initialize(this, builder);

    }

    private bool IsInitialized()
    {
        // Both references arrive together in OnInitialized. Either one being null means
        // initialization has not finished or has failed.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }

    public void BuyConsumable()
    {
    }

    static Action<bool> ib;
    public void BuyNonConsumable()
    {
    }

    public void BuySubscription()
    {
    }

    /// <summary>
    /// Returns the store's localized price text, or an empty string until the store has
    /// initialized.
    /// </summary>
    public string GetPrice(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            Debug.Log(product.metadata.localizedPriceString);
            Debug.Log(product.metadata.localizedDescription);
            Debug.Log(product.metadata.isoCurrencyCode); //code of currency used
            Debug.Log(product.metadata.localizedPrice); // actual price of the product
            return product.metadata.localizedPriceString;
        }
        Debug.Log("IsInitialized fasle");
        return string.Empty;
    }

    public Product GetProduct(string productId)
    {
        if (IsInitialized())
        {
            Product product = m_StoreController.products.WithID(productId);
            return product;
        }
        Debug.Log("IsInitialized fasle");
        return null;
    }

    /// <summary>
    /// The callback receives the product id after validated success, or the failure reason's name
    /// on failure, so callers must tell the two apart.
    /// </summary>
    public void BuyProductID(string productId, Action<string> callback)
    {
        ProductBuyCallback = callback;
        Debug.Log(ProductBuyCallback);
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
            apple.RestoreTransactions((result) => {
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
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // A consumable product has been purchased by this user.

        Debug.Log(string.Format("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

        // The receipt is a JSON object whose Payload field is itself a JSON string. Its json and
        // signature fields are what the server checks.
        Dictionary<string, object> gsResponse = GSJson.From(args.purchasedProduct.receipt) as Dictionary<string, object>;

        Dictionary<string, object> payLoadRecept = GSJson.From(gsResponse["Payload"].ToString()) as Dictionary<string, object>;
        string json = payLoadRecept["json"].ToString();
        string signature = payLoadRecept["signature"].ToString();

        // Validation is asynchronous, so this lambda runs after ProcessPurchase has already
        // returned Pending.
        ServerUpdates.GoogleIAPValidation(signature, json, (retVal) =>
        {
            // Only "0" counts as success. Any other reply credits nothing and leaves the purchase
            // pending.
            if (retVal == "0")
            {
                // When a caller supplied a callback, crediting is left to the caller. Otherwise
                // gold is added here from the matching pack's Quantity.
                if(ProductBuyCallback != null)
                {
                    ProductBuyCallback(args.purchasedProduct.definition.id);
                }
                else
                {
                    GoldPackInfo info = ShopManager.Instance.GoldPacksList.Find(x => x.StoreIAPID == args.purchasedProduct.definition.id);
                    MyProfile.Instance.CurrencyBalance.AddGold(info.Quantity);
                    TopPanelManager.Instance.UpdateGoldPanel();
                }
                // Cleared before confirming so that the next purchase cannot reuse this callback.
                ProductBuyCallback = null;
                // Confirming tells the store the consumable was delivered. Until then, Unity IAP
                // keeps the purchase pending and can deliver it to ProcessPurchase again.
                m_StoreController.ConfirmPendingPurchase(m_StoreController.products.WithID(args.purchasedProduct.definition.id));
            }
        });

        // The purchase stays pending until the server validation confirms it.
        return PurchaseProcessingResult.Pending;
    }


    public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
    {
        // A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
        // this reason with the user to guide their troubleshooting actions.
        Debug.Log(string.Format("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}",
            product.definition.storeSpecificId, failureReason));

        // On failure the same callback gets the enum name of the reason, not a product id.
        if (ProductBuyCallback != null)
            ProductBuyCallback(failureReason.ToString());

        ProductBuyCallback = null;

    }
}
