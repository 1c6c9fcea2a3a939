// Stand-in for Unity IAP's Product, ProductMetadata and ProductCollection. No store answers here,
// so no price is known.
namespace UnityEngine.Purchasing
{
    public class Product
    {
        internal readonly string m_Id;

        internal Product(string id)
        {
            m_Id = id;
            metadata = new ProductMetadata();
        }

        public ProductMetadata metadata { get; private set; }
    }

    public class ProductMetadata
    {
        internal ProductMetadata() { }

        public string localizedPriceString { get { return string.Empty; } }
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] products) { all = products; }

        public Product[] all { get; private set; }
    }
}
