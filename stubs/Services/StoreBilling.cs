// Stand-in for the platform store's billing: it answers unpaid. It lists no products and every
// purchase fails.
using System.Collections.Generic;

namespace Services
{
    public static class StoreBilling
    {
        private static readonly List<StoreProduct> _products = new List<StoreProduct>();

        /// <summary>The store's catalogue with its localized prices.</summary>
        public static IReadOnlyList<StoreProduct> Products => _products;

        /// <summary>Always false (unpaid), with no receipt.</summary>
        public static bool Purchase(string productId, out string receipt)
        {
            receipt = null;
            return false;
        }
    }

    public class StoreProduct
    {
        public string Id { get; }

        public string Price { get; }

        public double PriceValue { get; }
    }
}
