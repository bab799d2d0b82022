// Stand-in for Unity IAP's Product, ProductDefinition, ProductMetadata and PurchaseFailureReason (UnityEngine.Purchasing).
namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Why the store refused a purchase.
    /// </summary>
    public enum PurchaseFailureReason
    {
        UserCancelled = 4,
        PaymentDeclined = 5,
    }

    /// <summary>
    /// What the app calls a product.
    /// </summary>
    public class ProductDefinition
    {
        public ProductDefinition(string id)
        {
            this.id = id;
        }

        public string id { get; }
    }

    /// <summary>
    /// What the store says about a product, in the player's currency and language.
    /// </summary>
    public class ProductMetadata
    {
        public ProductMetadata(string localizedPriceString)
        {
            this.localizedPriceString = localizedPriceString;
        }

        public string localizedPriceString { get; }
    }

    /// <summary>
    /// A product of the store.
    /// </summary>
    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }
    }
}
