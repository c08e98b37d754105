// Stand-in for Unity IAP's IStoreController and ProductCollection: a store that answers unpaid, so every purchase fails with PaymentDeclined and none ever completes.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public class ProductCollection
    {
        List<Product> all;

        internal ProductCollection(List<Product> all)
        {
            this.all = all;
        }

        public Product WithID(string id)
        {
            foreach (Product product in all)
            {
                if (product.definition.id == id)
                {
                    return product;
                }
            }
            return null;
        }
    }

    internal class StoreController : IStoreController, IExtensionProvider
    {
        IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        /// <summary>
        /// Every product is declined, even one not available to purchase, where Unity IAP reports
        /// ProductUnavailable.
        /// </summary>
        public void InitiatePurchase(Product product)
        {
            Debug.Log("InitiatePurchase " + product.definition.id + ": payment declined");
            Engine.Post(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
        }
    }
}
