// Stand-in for the phone's in-app billing service that StoreManager builds on: products registered by
// Connect are priced from the store's listing below. The store answers unpaid: purchases fail and
// restore finds nothing, unless test code sets Paid.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine.Purchasing
{
    public static class BillingClient
    {
        /// <summary>The store's localized prices, by the last part of the product id.</summary>
        static readonly Dictionary<string, string> prices = new Dictionary<string, string>
        {
            { "gem1", "$0.99" }, { "gem5", "$4.99" }, { "gem10", "$9.99" }, { "gem20", "$19.99" }, { "gem50", "$49.99" }, { "gem80", "$79.99" },
            { "bundle1", "$0.99" }, { "bundle7", "$6.99" }, { "bundle15", "$14.99" }, { "bundle30", "$29.99" }, { "bundle50", "$49.99" },
            { "bundle100", "$99.99" }, { "adsfree", "$2.99" }, { "adsbundle", "$9.99" },
        };
        static readonly HashSet<string> products = new HashSet<string>(), nonConsumables = new HashSet<string>();
        static readonly Dictionary<string, string> owned = new Dictionary<string, string>();

        /// <summary>Only test code sets this (the payment went through); false again on Host.Resetting.</summary>
        public static bool Paid;

        static BillingClient() { Host.Resetting += () => { Paid = false; products.Clear(); nonConsumables.Clear(); owned.Clear(); }; }

        public static void Connect(IEnumerable<string> consumables, IEnumerable<string> nonConsumables)
        {
            products.UnionWith(consumables);
            products.UnionWith(nonConsumables);
            BillingClient.nonConsumables.UnionWith(nonConsumables);
            Host.Print("[store] connect " + products.Count + " products");
        }

        public static string GetPrice(string productId)
        {
            return products.Contains(productId) && prices.TryGetValue(productId.Substring(productId.LastIndexOf('.') + 1), out var price) ? price : "";
        }

        /// <summary>Answers on a later frame: (false, null) unless Paid, then (true, receipt JSON).</summary>
        public static void Purchase(string productId, Action<bool, string> onResult)
        {
            bool ok = Paid && products.Contains(productId);
            string receipt = ok ? JsonConvert.SerializeObject(new { product_id = productId, transaction_id = Guid.NewGuid().ToString() }) : null;
            if (ok && nonConsumables.Contains(productId)) owned[productId] = receipt;
            Host.Print("[store] purchase " + productId + ": " + (ok ? "paid" : products.Contains(productId) ? "not paid" : "unknown product"));
            Host.After(0, () => onResult(ok, receipt));
        }

        public static void Restore(Action<string[]> onRestored)
        {
            var receipts = owned.Values.ToArray();
            Host.Print("[store] restore: " + receipts.Length + " owned");
            Host.After(0, () => onRestored(receipts));
        }
    }
}
