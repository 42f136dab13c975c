// Stand-in for the platform's in-app purchase store (the billing service is not rebuilt here): it
// keeps the products the game registers and answers every purchase request as not paid, so no
// purchase completes and nothing is given. Only a test's own call to ReportPurchase makes it
// report a completed purchase, as the real store does after a payment.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace InAppPurchasing
{
    public static class InAppStore
    {
        /// <summary>A completed purchase: SKU and receipt.</summary>
        public static event Action<string, string> purchaseSucceeded;

        /// <summary>A purchase that did not complete: SKU and reason.</summary>
        public static event Action<string, string> purchaseFailed;

        static readonly HashSet<string> products = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

        public static void RegisterProduct(string sku)
        {
            products.Add(sku);
        }

        /// <summary>
        /// Asks to buy a product. There is no payment service, so the answer is always a failure.
        /// </summary>
        public static void Purchase(string sku)
        {
            string reason = products.Contains(sku) ? "not paid" : "unknown product";
            Debug.Log("InAppStore: purchase of " + sku + " failed: " + reason);
            if (purchaseFailed != null)
                purchaseFailed(sku, reason);
        }

        /// <summary>
        /// A test's own call: the store reports a paid purchase of a registered product (false, and
        /// nothing reported, for an unknown product).
        /// </summary>
        public static bool ReportPurchase(string sku, string receipt)
        {
            if (!products.Contains(sku))
                return false;
            Debug.Log("InAppStore: purchase of " + sku + " completed");
            if (purchaseSucceeded != null)
                purchaseSucceeded(sku, receipt);
            return true;
        }
    }
}
