/*
 * Singleton store listener for the two consumables. Awake keeps the first instance across scene
 * loads and destroys any later copy. Start, on the kept instance only, registers both products
 * with Unity IAP, and the store then answers through OnInitialized, ProcessPurchase or the failure
 * handlers. Until OnInitialized stores the controller, price queries return empty strings and buy
 * requests are only logged. After each processed purchase the main menu's static refreshCounts
 * callback runs if it is set, and after a double health purchase so does the game-over screen's.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Scene-persistent store listener for the two consumables: one double health (DH) and one
/// resurrection. A completed purchase grants one of them through SaveLoad.
/// </summary>
public class Purchaser : MonoBehaviour, IStoreListener
{
    public static Purchaser instance = null;

    public const string productDoubleHealth = "double_health";
    public const string productResurrection = "resurrection";

    IStoreController storeController;

    void Awake()
    {
        // A copy created while another instance exists destroys its whole GameObject, so only one
        // listener stays to initialise the store.
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
        }
        else
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    void Start()
    {
        // A copy that Awake marked for destruction must not register the products a second time.
        if (instance != this)
        {
            return;
        }
        ConfigurationBuilder builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(productDoubleHealth, ProductType.Consumable);
        builder.AddProduct(productResurrection, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder);
    }

    // Empty while the store is not initialised.
    public static string GetPriceDoubleHealth()
    {
        return GetPrice(productDoubleHealth);
    }

    public static string GetPriceRessurection()
    {
        return GetPrice(productResurrection);
    }

    static string GetPrice(string productId)
    {
        if (instance == null || instance.storeController == null)
        {
            return "";
        }
        Product product = instance.storeController.products.WithID(productId);
        // An ID the store's catalogue does not contain also gives an empty string.
        return product != null ? product.metadata.localizedPriceString : "";
    }

    public void BuyDoubleHealth()
    {
        BuyProductID(productDoubleHealth);
    }

    public void BuyResurrection()
    {
        BuyProductID(productResurrection);
    }

    void BuyProductID(string productId)
    {
        if (storeController == null)
        {
            Debug.Log("BuyProductID " + productId + ": the store is not initialized");
            return;
        }
        Product product = storeController.products.WithID(productId);
        // A product that exists but is not available to purchase is only logged, like an unknown
        // one.
        if (product != null && product.availableToPurchase)
        {
            Debug.Log("Purchasing product " + productId);
            storeController.InitiatePurchase(product);
        }
        else
        {
            Debug.Log("BuyProductID " + productId + ": not found or not available");
        }
    }

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        Debug.Log("Purchaser initialized");
        storeController = controller;
        // refreshCounts is a static delegate that stays null until the main menu sets it, so it is
        // checked before every call.
        if (MainMenu.refreshCounts != null)
        {
            MainMenu.refreshCounts();
        }
    }

    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("Purchaser initialize failed: " + error);
    }

    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        string id = args.purchasedProduct.definition.id;
        // Product IDs are matched exactly and case-sensitively against the two constants.
        if (String.Equals(id, productDoubleHealth, StringComparison.Ordinal))
        {
            SaveLoad.IncreaseDH(1);
            UIAnalyticEvents.CompleteBuy("HP");
            // The game-over X2 offer shows the DH count or its price.
            if (MenuInGame.RefreshGameOverType != null)
            {
                MenuInGame.RefreshGameOverType();
            }
        }
        else if (String.Equals(id, productResurrection, StringComparison.Ordinal))
        {
            // ResurrectionCoop watches CountRes while it waits for the purchase.
            SaveLoad.IncreaseRes(1);
            UIAnalyticEvents.CompleteBuy("Res");
        }
        else
        {
            Debug.Log("ProcessPurchase: unknown product " + id);
        }

        if (MainMenu.refreshCounts != null)
        {
            MainMenu.refreshCounts();
        }
        // Complete tells Unity IAP the purchase was handled, so it is not delivered again; an
        // unknown product is also completed after the refresh.
        return PurchaseProcessingResult.Complete;
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        Debug.Log("Purchase of " + product.definition.id + " failed: " + failureReason);
    }
}
