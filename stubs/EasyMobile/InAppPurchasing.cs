// Stand-in for EasyMobile's InAppPurchasing module (billing plugin over Unity IAP). The catalog holds the products
// the game names; their store data is what Unity IAP's fake store gives in the editor ($0.01 USD).
// Billing answers unpaid: a purchase is cancelled (PurchaseFailed on the next frame) and nothing is owned.
// Test-only calls (the game never makes them): TestMarkOwned(name), TestPayPurchases(bool).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

namespace EasyMobile
{
    public class IAPProduct
    {
        public string Name { get; private set; }
        public string Id { get; private set; }
        public string Description { get; private set; }
        internal bool Consumable { get; private set; }

        internal IAPProduct(string p_name, bool p_consumable)
        {
            Name = p_name;
            Id = p_name;
            Description = string.Empty;
            Consumable = p_consumable;
        }
    }

    public static class InAppPurchasing
    {
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;
        public static event Action RestoreCompleted;
        public static event Action RestoreFailed;

        static readonly IAPProduct[] s_catalog =
        {
            new IAPProduct("Remove Ads", false),
            new IAPProduct("Soul Doubler", false),
            new IAPProduct("Ads Free Pack", false),
            new IAPProduct("Launch Sale - Ads Free Pack", false),
            new IAPProduct("Ghost Key", false),
            new IAPProduct("Teeny Soul Bag", true),
            new IAPProduct("Small Soul Bag", true),
            new IAPProduct("Medium Soul Bag", true),
            new IAPProduct("Large Soul Bag", true),
        };

        static readonly Dictionary<string, Product> s_storeProducts = new Dictionary<string, Product>();
        static bool s_paid;

        static InAppPurchasing()
        {
            EngineLoop.OnReset += () =>
            {
                s_storeProducts.Clear();
                s_paid = false;
                PurchaseCompleted = null;
                PurchaseFailed = null;
                RestoreCompleted = null;
                RestoreFailed = null;
            };
        }

        public static IAPProduct GetIAPProductByName(string p_name)
        {
            foreach (IAPProduct product in s_catalog)
                if (product.Name == p_name) return product;
            return null;
        }

        public static Product GetProduct(string p_name)
        {
            IAPProduct product = GetIAPProductByName(p_name);
            if (product == null) return null;
            Product storeProduct;
            if (!s_storeProducts.TryGetValue(product.Id, out storeProduct))
            {
                storeProduct = new Product(new ProductMetadata("$0.01", "USD", 0.01m));
                s_storeProducts[product.Id] = storeProduct;
            }
            return storeProduct;
        }

        public static bool IsProductOwned(string p_name)
        {
            IAPProduct product = GetIAPProductByName(p_name);
            return product != null && !product.Consumable && GetProduct(p_name).hasReceipt;
        }

        public static void Purchase(string p_name)
        {
            IAPProduct product = GetIAPProductByName(p_name);
            if (product == null)
            {
                Debug.Log("[IAP] couldn't purchase: no product named " + p_name);
                return;
            }
            NextFrame.Add(() =>
            {
                if (!s_paid)
                {
                    Debug.Log("[IAP] purchase of " + p_name + " cancelled (unpaid)");
                    if (PurchaseFailed != null) PurchaseFailed(product);
                    return;
                }
                Debug.Log("[IAP] purchase of " + p_name + " completed");
                GetProduct(p_name).receipt = Receipt(product);
                if (PurchaseCompleted != null) PurchaseCompleted(product);
            });
        }

        public static void RestorePurchases()
        {
            NextFrame.Add(() =>
            {
                foreach (IAPProduct product in s_catalog)
                    if (IsProductOwned(product.Name) && PurchaseCompleted != null) PurchaseCompleted(product);
                Debug.Log("[IAP] restore completed");
                if (RestoreCompleted != null) RestoreCompleted();
            });
        }

        // Test-only: the store reports this product as bought earlier (it has a receipt, so it is owned).
        public static void TestMarkOwned(string p_name)
        {
            GetProduct(p_name).receipt = Receipt(GetIAPProductByName(p_name));
        }

        // Test-only: whether purchases are paid (completed) instead of cancelled.
        public static void TestPayPurchases(bool p_paid)
        {
            s_paid = p_paid;
        }

        // The Unity IAP receipt wrapper, with a Google Play payload ({"json":...,"signature":...}).
        static string Receipt(IAPProduct p_product)
        {
            string json = "{\"productId\":" + Quote(p_product.Id) + ",\"purchaseState\":0}";
            string payload = "{\"json\":" + Quote(json) + ",\"signature\":\"\"}";
            return "{\"Store\":\"GooglePlay\",\"TransactionID\":" + Quote(p_product.Id) + ",\"Payload\":" + Quote(payload) + "}";
        }

        static string Quote(string p_text)
        {
            return "\"" + p_text.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"";
        }
    }
}
