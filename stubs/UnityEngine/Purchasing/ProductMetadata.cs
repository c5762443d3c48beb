// Stands in for Unity IAP's UnityEngine.Purchasing.ProductMetadata (a store product's localized price) and
// UnityEngine.Purchasing.Security.IPurchaseReceipt (a validated store receipt); only the members the game reads.
using System;

namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public ProductMetadata(string priceString, decimal price)
        {
            localizedPriceString = priceString;
            localizedPrice = price;
        }

        public string localizedPriceString { get; private set; }
        public decimal localizedPrice { get; private set; }
    }
}

namespace UnityEngine.Purchasing.Security
{
    public interface IPurchaseReceipt
    {
        string transactionID { get; }
        DateTime purchaseDate { get; }
    }
}
