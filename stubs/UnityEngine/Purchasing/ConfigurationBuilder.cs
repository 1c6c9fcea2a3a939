// Stand-in for Unity IAP's ConfigurationBuilder, StandardPurchasingModule, IDs and ProductType:
// the list of products the game asks the store about.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable,
    }

    public class StandardPurchasingModule
    {
        StandardPurchasingModule() { }

        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    // The product's id in each store, as store name and id.
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        readonly List<KeyValuePair<string, string>> m_Ids = new List<KeyValuePair<string, string>>();

        public void Add(string id, string store) { m_Ids.Add(new KeyValuePair<string, string>(store, id)); }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return m_Ids.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> m_Products = new List<Product>();

        ConfigurationBuilder() { }

        public static ConfigurationBuilder Instance(StandardPurchasingModule first) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            m_Products.Add(new Product(id));
            return this;
        }
    }
}
