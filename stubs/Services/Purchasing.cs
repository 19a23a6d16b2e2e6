// Stand-in for Unity IAP's billing. No store can be paid here: the store answers unpaid, so every
// purchase fails with PaymentDeclined, unless a test's own call to StandInStore.PayNextPurchase
// makes the next one complete. Nothing else (no key, setting or environment) makes it pay.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { NonConsumable }

    public enum InitializationFailureReason { PurchasingUnavailable }

    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }

    public enum PurchaseProcessingResult { Complete }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ProductDefinition
    {
        internal ProductDefinition(string id) { this.id = id; }
        public string id { get; }
    }

    public class Product
    {
        internal Product(string id) { definition = new ProductDefinition(id); }
        public ProductDefinition definition { get; }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
        public Product purchasedProduct { get; }
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<string> products = new List<string>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(id);
            return this;
        }
    }

    /// <summary>Initialisation succeeds at once with the products offered.</summary>
    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            listener.OnInitialized(new StandInStore.Controller(listener, builder.products), new StandInStore.Extensions());
        }
    }

    public static class StandInStore
    {
        private static bool payNext;

        /// <summary>Makes only the next purchase of an offered product complete.</summary>
        public static void PayNextPurchase() { payNext = true; }

        internal static void ResetStandIn() { payNext = false; }

        internal class Extensions : IExtensionProvider { }

        /// <summary>Answers each purchase at once: an unknown product is unavailable; an offered one is declined unless paid.</summary>
        internal class Controller : IStoreController
        {
            private readonly IStoreListener listener;
            private readonly List<string> products;

            internal Controller(IStoreListener listener, List<string> products)
            {
                this.listener = listener;
                this.products = products;
            }

            public void InitiatePurchase(string productId)
            {
                Product product = new Product(productId);
                if (!products.Contains(productId))
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                }
                else if (payNext)
                {
                    payNext = false;
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                }
            }
        }
    }
}
