// Stand-in for the platform store's billing: it answers unpaid. It lists no products and every
// purchase fails, unless a test adds a product (AddProduct) or marks one paid (MarkPaid).
// It records the purchases asked for.
using System.Collections.Generic;
using UnityEngine;

namespace Services
{
    public static class StoreBilling
    {
        private static readonly List<StoreProduct> _products = new List<StoreProduct>();
        private static readonly HashSet<string> _paid = new HashSet<string>();
        private static readonly List<string> _purchases = new List<string>();

        static StoreBilling()
        {
            Engine.Resetting += () =>
            {
                _products.Clear();
                _paid.Clear();
                _purchases.Clear();
            };
        }

        /// <summary>The store's catalogue with its localized prices.</summary>
        public static IReadOnlyList<StoreProduct> Products => _products;

        /// <summary>The product ids of every purchase asked for, paid or not.</summary>
        public static IReadOnlyList<string> Purchases => _purchases;

        public static void AddProduct(string productId, string price, double priceValue)
        {
            _products.Add(new StoreProduct(productId, price, priceValue));
        }

        /// <summary>Purchases of this product succeed from now on.</summary>
        public static void MarkPaid(string productId)
        {
            _paid.Add(productId);
        }

        /// <summary>True with a receipt when the product is paid; false (unpaid) otherwise.</summary>
        public static bool Purchase(string productId, out string receipt)
        {
            _purchases.Add(productId);
            receipt = _paid.Contains(productId) ? $"receipt-{productId}-{_purchases.Count}" : null;
            return receipt != null;
        }
    }

    public class StoreProduct
    {
        public StoreProduct(string id, string price, double priceValue)
        {
            Id = id;
            Price = price;
            PriceValue = priceValue;
        }

        public string Id { get; }

        public string Price { get; }

        public double PriceValue { get; }
    }
}
