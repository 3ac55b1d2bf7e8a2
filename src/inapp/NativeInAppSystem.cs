using System.Collections.Generic;
using Services;

namespace zaltanix.inapp
{
    /// <summary>The store's products by SKU, as the store listed them when this was made.</summary>
    public class NativeInAppSystem
    {
        public Dictionary<string, NativeInApp> nativeInApps = new Dictionary<string, NativeInApp>();

        public NativeInAppSystem()
        {
            foreach (StoreProduct product in StoreBilling.Products)
            {
                nativeInApps[product.Id] = new NativeInApp { price = product.Price, priceValue = product.PriceValue };
            }
        }
    }

    public class NativeInApp
    {
        public string price;
        public double priceValue;
    }
}
