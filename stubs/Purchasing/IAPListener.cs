// Stand-in for Unity IAP's codeless IAPListener (UnityEngine.Purchasing): a component whose events hear the store's answers.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// While enabled, receives the answer to every purchase. The store answers from the next
    /// Update of an enabled listener, never inside InitiatePurchase.
    /// </summary>
    public class IAPListener : MonoBehaviour
    {
        [Serializable]
        public class OnPurchaseCompletedEvent : UnityEvent<Product>
        {
        }

        /// <summary>
        /// Unity's is a UnityEvent&lt;Product, PurchaseFailureReason&gt;; the engine stand-in has no
        /// two-argument UnityEvent, so this one keeps its own listeners.
        /// </summary>
        [Serializable]
        public class OnPurchaseFailedEvent
        {
            [NonSerialized]
            private List<UnityAction<Product, PurchaseFailureReason>> listeners =
                new List<UnityAction<Product, PurchaseFailureReason>>();

            public void AddListener(UnityAction<Product, PurchaseFailureReason> call)
            {
                listeners.Add(call);
            }

            public void Invoke(Product product, PurchaseFailureReason reason)
            {
                foreach (var listener in listeners.ToArray())
                {
                    listener(product, reason);
                }
            }
        }

        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();

        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        private void OnEnable()
        {
            CodelessIAPStoreListener.Instance.AddListener(this);
        }

        private void OnDisable()
        {
            CodelessIAPStoreListener.Instance.RemoveListener(this);
        }

        private void Update()
        {
            CodelessIAPStoreListener.Instance.AnswerPendingPurchases();
        }
    }
}
