// Stands in for EasyMobile.InAppPurchasing and IAPProduct: the store billing. The catalogue is whatever the program
// puts in Products; every purchase answers unpaid (PurchaseFailed). Only a test may call CompletePurchaseForTest.
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;

namespace EasyMobile
{
    public class IAPProduct
    {
        public IAPProduct(string name, string id, string price)
        {
            Name = name;
            Id = id;
            Price = price;
        }

        public string Name { get; private set; }
        public string Id { get; private set; }
        public string Price { get; private set; }
    }

    public static class InAppPurchasing
    {
        public static event Action<IAPProduct> PurchaseCompleted;
        public static event Action<IAPProduct> PurchaseFailed;

        // The store catalogue, filled by the program before the game lists it.
        public static readonly List<IAPProduct> Products = new List<IAPProduct>();

        static bool s_initialized;

        internal static void Initialize() { s_initialized = true; }

        public static bool IsInitialized() { return s_initialized; }

        public static IAPProduct[] GetAllIAPProducts() { return Products.ToArray(); }

        // The stand-in store prices in US dollars.
        public static ProductMetadata GetProductLocalizedData(string productName)
        {
            IAPProduct p = Products.Find(x => x.Name == productName);
            decimal price;
            if (p == null || !decimal.TryParse(p.Price, NumberStyles.Number, CultureInfo.InvariantCulture, out price)) return null;
            return new ProductMetadata("$" + p.Price, price);
        }

        // Only a purchase a test completed has a receipt: the last one of each product.
        static readonly Dictionary<string, IPurchaseReceipt> s_receipts = new Dictionary<string, IPurchaseReceipt>();

        public static IPurchaseReceipt GetPurchaseReceipt(string productName)
        {
            IPurchaseReceipt r;
            return s_receipts.TryGetValue(productName, out r) ? r : null;
        }

        public static void PurchaseWithId(string productId)
        {
            IAPProduct p = Products.Find(x => x.Id == productId);
            if (p == null)
            {
                Console.Error.WriteLine("[InAppPurchasing] no product with id " + productId);
                return;
            }
            Console.Error.WriteLine("[InAppPurchasing] purchase of " + productId + " answered unpaid");
            if (PurchaseFailed != null) PurchaseFailed(p);
        }

        // Test hook: reports the purchase of productId as completed, with a receipt of that transaction id.
        // Nothing in the game or host calls it.
        public static void CompletePurchaseForTest(string productId, string transactionId)
        {
            IAPProduct p = Products.Find(x => x.Id == productId);
            if (p == null) return;
            s_receipts[p.Name] = new Receipt { transactionID = transactionId, purchaseDate = DateTime.Now };
            if (PurchaseCompleted != null) PurchaseCompleted(p);
        }

        class Receipt : IPurchaseReceipt
        {
            public string transactionID { get; set; }
            public DateTime purchaseDate { get; set; }
        }
    }
}
