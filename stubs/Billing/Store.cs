// Stand-in for the billing library (Unibill) and the app store behind it: the catalogue below,
// purchases and restore. Not a store: no payment is ever taken, so a purchase is answered unpaid
// unless a test's own call to Pay(true) sets the store to pay. Answers come on the next frame.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Billing
{
    public static class Store
    {
        /// <summary>The products on sale: product id and price.</summary>
        public static readonly string[][] Catalogue =
        {
            new[] { "coins.1000", "$0.99" },
            new[] { "coins.5000", "$3.99" },
            new[] { "coins.20000", "$9.99" },
        };

        private static bool paying;
        private static readonly List<string> receipts = new List<string>();

        /// <summary>Only a test calls this: true makes the purchases that follow paid.</summary>
        public static void Pay(bool pay)
        {
            paying = pay;
        }

        /// <summary>
        /// done(receipt, null) for a paid purchase, done(null, why) for an unpaid one. A receipt is
        /// "productId|orderId".
        /// </summary>
        public static void Buy(string productId, Action<string, string> done)
        {
            Engine.Post(() =>
            {
                if (!paying)
                {
                    done(null, "Not paid: the store took no payment");
                    return;
                }
                string receipt = productId + "|" + Guid.NewGuid().ToString("N");
                receipts.Add(receipt);
                done(receipt, null);
            });
        }

        /// <summary>done(the receipts of this store account's paid purchases).</summary>
        public static void Restore(Action<string[]> done)
        {
            Engine.Post(() => done(receipts.ToArray()));
        }
    }
}
