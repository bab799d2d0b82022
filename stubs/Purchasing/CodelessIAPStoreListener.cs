// Stand-in for Unity IAP's CodelessIAPStoreListener (UnityEngine.Purchasing): a store that answers every purchase unpaid (PaymentDeclined); only a test's own call completes one.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// The store. It has no catalogue to fetch prices from, so <see cref="GetProduct"/> answers
    /// null, as Unity's does for a product it does not know. Each purchase is answered on a later
    /// frame: onPurchaseFailed with <see cref="PurchaseFailureReason.PaymentDeclined"/> on every
    /// enabled <see cref="IAPListener"/>, unless a test called
    /// <see cref="CompleteNextPurchaseForTest"/> for that product. Cleared when the engine resets.
    /// </summary>
    public class CodelessIAPStoreListener
    {
        private static CodelessIAPStoreListener instance;

        private readonly List<IAPListener> listeners = new List<IAPListener>();
        private readonly Queue<(string productId, bool isPaid)> pendingPurchases = new Queue<(string, bool)>();
        private readonly HashSet<string> productIdsToComplete = new HashSet<string>();

        static CodelessIAPStoreListener()
        {
            EngineHost.Resetting += () => instance = null;
        }

        private CodelessIAPStoreListener()
        {
        }

        public static CodelessIAPStoreListener Instance => instance ??= new CodelessIAPStoreListener();

        /// <summary>
        /// Test only (not a Unity API): the next purchase of <paramref name="productId"/> completes
        /// as paid instead of failing. Nothing else enables paid purchases.
        /// </summary>
        public static void CompleteNextPurchaseForTest(string productId)
        {
            Instance.productIdsToComplete.Add(productId);
        }

        public Product GetProduct(string productId)
        {
            return null;
        }

        public void InitiatePurchase(string productId)
        {
            Console.WriteLine("[purchase] " + productId + " requested");
            pendingPurchases.Enqueue((productId, productIdsToComplete.Remove(productId)));
        }

        internal void AddListener(IAPListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        internal void RemoveListener(IAPListener listener)
        {
            listeners.Remove(listener);
        }

        /// <summary>
        /// Answers the purchases started so far.
        /// </summary>
        internal void AnswerPendingPurchases()
        {
            while (pendingPurchases.Count > 0)
            {
                var (productId, isPaid) = pendingPurchases.Dequeue();
                var product = new Product(new ProductDefinition(productId), new ProductMetadata(string.Empty));
                const PurchaseFailureReason reason = PurchaseFailureReason.PaymentDeclined;
                Console.WriteLine("[purchase] " + productId + (isPaid ? " completed" : " failed: " + reason));
                foreach (var listener in listeners.ToArray())
                {
                    if (listener == null)
                    {
                        continue;
                    }
                    if (isPaid)
                    {
                        listener.onPurchaseComplete.Invoke(product);
                    }
                    else
                    {
                        listener.onPurchaseFailed.Invoke(product, reason);
                    }
                }
            }
        }
    }
}
