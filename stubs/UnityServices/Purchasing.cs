// Stand-in for Unity IAP's UnityEngine.Purchasing Product and ProductMetadata (billing plugin), as far as the game
// reads them; products come from the EasyMobile InAppPurchasing stand-in.
namespace UnityEngine.Purchasing
{
    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string p_priceString, string p_currencyCode, decimal p_price)
        {
            localizedPriceString = p_priceString;
            isoCurrencyCode = p_currencyCode;
            localizedPrice = p_price;
        }
    }

    public class Product
    {
        public ProductMetadata metadata { get; private set; }
        public string receipt { get; internal set; }
        public bool hasReceipt { get { return !string.IsNullOrEmpty(receipt); } }

        public Product(ProductMetadata p_metadata)
        {
            metadata = p_metadata;
        }
    }
}
