// Stand-in for the game's in-app billing wrapper Stores.BillingManager. A stand-in written from the game's calls in src/
// (TopMidPanel subscribes to OnPurchaseSucceded and adds crystals for a successful pack), not a store SDK. It answers unpaid:
// no purchase ever succeeds by itself. src starts no purchase through it (TopMidPanel.BuyCrystalPack only subscribes), so
// there is no purchase call to answer; only a test's own call raises the event.
using System;

namespace Stores
{
    public static class BillingManager
    {
        public enum Products { CrystalPack100, CrystalPack500, CrystalPack1000 }

        public static event Action<Products, bool> OnPurchaseSucceded;

        /// <summary>Stand-in only, called by tests alone: raises OnPurchaseSucceded as a store would at the end of a purchase.</summary>
        public static void RaisePurchaseForTest(Products product, bool succeeded) => OnPurchaseSucceded?.Invoke(product, succeeded);
    }
}
