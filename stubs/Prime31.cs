// Stand-in for the Prime31 IAP billing plugin: the store knows no products and every purchase
// answers unpaid. Only a test may make purchases answer paid (testPurchasesPaid).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Prime31
{
    public class IAPProduct
    {
        public string productId;
        public string price;
    }

    public static class IAP
    {
        // Test-only: set by a test's own call, never by the game, the stand-ins or the start.
        public static bool testPurchasesPaid = false;

        public static void init(string androidPublicKey)
        {
        }

        public static void requestProductData(string[] iosProductIdentifiers, string[] androidSkus, Action<List<IAPProduct>> completionHandler)
        {
            completionHandler(new List<IAPProduct>());
        }

        public static void purchaseConsumableProduct(string productId, Action<bool, string> completionHandler)
        {
            if (testPurchasesPaid)
            {
                completionHandler(true, null);
            }
            else
            {
                Debug.Log("Purchase of " + productId + " not paid");
                completionHandler(false, "Billing is not available");
            }
        }
    }
}
