using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The in-app products from Keys.json (Billing/Products), one per IAPKey in IAPKey order, so index
/// 2 (car_3) is the all-tracks bundle. Made on first use and kept across scenes. A product counts
/// as purchased only once the store has reported it (AVIAP.HasBeenPurchased).
/// </summary>
public class IAPContainer : Singleton<IAPContainer>
{
    private List<PluginInterface.AVIAP> products = new List<PluginInterface.AVIAP>();

    public List<PluginInterface.AVIAP> IAPAllTracks
    {
        get
        {
            return products;
        }
    }

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        LoadProducts();
        SetUpPurchases();
    }

    private void LoadProducts()
    {
        Newtonsoft.Json.Linq.JArray list = PluginInterface.GetArray("Billing/Products");
        foreach (Newtonsoft.Json.Linq.JToken child in list.Children())
        {
            products.Add(child.ToObject<PluginInterface.AVIAP>());
        }
        products.Sort((a, b) => ((int)a.KeyEnum).CompareTo((int)b.KeyEnum));
    }

    /// <summary>
    /// Hands the products to the billing plug-in and starts it; the store's inventory answer and
    /// the restore then mark what the player owns. Running it again restores purchases.
    /// </summary>
    public void SetUpPurchases()
    {
        PluginInterface.products = products;
        foreach (PluginInterface.AVIAP product in products)
        {
            IAPKey key = product.KeyEnum;
            product.onPurchase = () => OnPurchase(key);
        }
        PluginInterface.BillingInstance.Create();
        PluginInterface.BillingInstance.RestorePurchases();
    }

    private void OnPurchase(IAPKey key)
    {
        Debug.Log("product purchased: " + key);
        AnalyticsLogger.Instance.LogAnalytics(AnalyticsLog.CarBought, (int)key);
    }

    public void RequestPurchase(string sku)
    {
        PluginInterface.AVIAP product = products.Find(p => p.androidSKU == sku || p.name == sku);
        if (product == null)
        {
            Debug.LogError("no product with sku " + sku);
            return;
        }
        PluginInterface.BillingInstance.RequestPurchase(product);
    }

    /// <summary>
    /// An empty iapID is a free car and always counts as purchased. An id that names no product
    /// never does.
    /// </summary>
    public bool IsPurchased(string iapID)
    {
        if (string.IsNullOrEmpty(iapID))
        {
            return true;
        }
        PluginInterface.AVIAP product = products.Find(p => p.name == iapID || p.KeyEnum.ToString() == iapID);
        return product != null && product.HasBeenPurchased();
    }

    public bool IsPurchased(IAPKey key)
    {
        PluginInterface.AVIAP product = products.Find(p => p.KeyEnum == key);
        return product != null && product.HasBeenPurchased();
    }
}
