// Stand-in for Unity IAP's UnityPurchasing, ConfigurationBuilder and StandardPurchasingModule: the store initialises with the configured products, each priced "$0.99".
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is ignored, unlike Unity IAP; each product is kept by its id alone.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        const string price = "$0.99";

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = new List<Product>();
            foreach (ProductDefinition definition in builder.products)
            {
                products.Add(new Product(definition, new ProductMetadata(price)));
            }
            StoreController controller = new StoreController(listener, new ProductCollection(products));
            Debug.Log("UnityPurchasing.Initialize: " + products.Count + " products");
            // Initialisation here never fails and never calls OnInitializeFailed, even with no
            // products; OnInitialized runs at the next Engine.Frame.
            Engine.Post(() => listener.OnInitialized(controller, controller));
        }
    }
}
