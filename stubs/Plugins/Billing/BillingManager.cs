// Stand-in for the game's in-app billing wrapper Stores.BillingManager. A stand-in written from the game's calls in src/
// (TopMidPanel subscribes to OnPurchaseSucceded and adds crystals for a successful pack), not a store SDK. It answers unpaid:
// a pack button's purchase request (Purchase, its second listener in the scene) is answered at once as not paid, so no
// purchase ever succeeds by itself; only a test's own call raises a successful one.
using System;
using UnityEngine;

namespace Stores
{
    public static class BillingManager
    {
        public enum Products { CrystalPack100, CrystalPack500, CrystalPack1000 }

        public static event Action<Products, bool> OnPurchaseSucceded;

        /// <summary>The store's purchase request: no store is here, so the purchase ends at once, unpaid.</summary>
        public static void Purchase(Products product)
        {
            Debug.Log("BillingManager: no store, " + product + " is not paid");
            OnPurchaseSucceded?.Invoke(product, false);
        }

        /// <summary>Stand-in only, called by tests alone: raises OnPurchaseSucceded as a store would at the end of a purchase.</summary>
        public static void RaisePurchaseForTest(Products product, bool succeeded) => OnPurchaseSucceded?.Invoke(product, succeeded);
    }
}
