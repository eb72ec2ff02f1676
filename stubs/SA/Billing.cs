// Stand-in for the Android native plugin's Google Play billing (SA.Android.Vending.Billing; outside
// service, not rebuilt): the store console's catalogue answers with a price for each product id it
// knows (a small price tier table by the id's last part: coins01, gems02, pack01, board05...), and
// every purchase answers UNPAID and fails. Only a test's own code may set PurchasesSucceed to make
// purchases go through. Answers come later, on the main thread.
using System;
using System.Collections.Generic;
using SA.Foundation.Templates;
using Stubs;
using UnityEngine;

namespace SA.Android.Vending.Billing
{
    public class AN_Product
    {
        public AN_Product(string productId, string price)
        {
            ProductId = productId;
            Price = price;
        }

        public string ProductId { get; private set; }

        /// <summary>The localized price string.</summary>
        public string Price { get; private set; }
    }

    public class AN_PurchaseResult : SA_Result
    {
        public AN_PurchaseResult(string productId, SA_Error error) : base(error) { ProductId = productId; }

        public string ProductId { get; private set; }
    }

    public static class AN_Billing
    {
        const int Unpaid = 6, ItemUnavailable = 4;

        /// <summary>False: purchases fail as unpaid. Set only by a test's own code.</summary>
        public static bool PurchasesSucceed;

        static AN_Billing() { Engine.OnReset += () => PurchasesSucceed = false; }

        // Tuning: price tiers, and per kind of product (the letters of the id's last part) its first
        // tier and whether the tier rises with the id's number (coins01 < coins02 ...).
        static readonly string[] Tiers = { "$0.99", "$1.99", "$2.99", "$4.99", "$9.99", "$19.99" };
        static readonly Dictionary<string, int[]> Kinds = new Dictionary<string, int[]>
        {
            { "coins", new[] { 0, 1 } },
            { "gems", new[] { 1, 1 } },
            { "pack", new[] { 2, 0 } },
            { "board", new[] { 1, 0 } },
            { "character", new[] { 2, 0 } },
            { "location", new[] { 0, 0 } },
        };

        /// <summary>The catalogue's price of a product id, or null if the store does not know it.</summary>
        static string PriceOf(string productId)
        {
            if (string.IsNullOrEmpty(productId))
                return null;
            string last = productId.Substring(productId.LastIndexOf('.') + 1);
            int digits = last.Length;
            while (digits > 0 && char.IsDigit(last[digits - 1]))
                digits--;
            int[] kind;
            if (!Kinds.TryGetValue(last.Substring(0, digits), out kind))
                return null;
            int number;
            int.TryParse(last.Substring(digits), out number);
            return Tiers[Math.Min(kind[0] + kind[1] * Math.Max(number - 1, 0), Tiers.Length - 1)];
        }

        /// <summary>Connects to the store and reports the products it knows among productIds.</summary>
        public static void Connect(string[] productIds, Action<List<AN_Product>> onProducts)
        {
            List<AN_Product> products = new List<AN_Product>();
            foreach (string id in productIds ?? new string[0])
                if (PriceOf(id) != null)
                    products.Add(new AN_Product(id, PriceOf(id)));
            Debug.Log("Billing: connected, " + products.Count + " products");
            ServiceCallbacks.Later(() => onProducts(products));
        }

        public static void Purchase(string productId, Action<AN_PurchaseResult> onResult)
        {
            SA_Error error = null;
            if (PriceOf(productId) == null)
                error = new SA_Error(ItemUnavailable, "item unavailable: " + productId);
            else if (!PurchasesSucceed)
                error = new SA_Error(Unpaid, "UNPAID: the payment was not made");
            Debug.Log("Billing: purchase of " + productId + (error == null ? " paid" : " failed, " + error.FullMessage));
            AN_PurchaseResult result = new AN_PurchaseResult(productId, error);
            ServiceCallbacks.Later(() => onResult(result));
        }
    }
}
