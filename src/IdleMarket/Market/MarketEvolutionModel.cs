/*
 * Holds one market evolution entry as public fields serialized by Newtonsoft.Json.
 */
using Zaltanix.IdleMarket.Model;
using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Market
{
    public class MarketEvolutionModel
    {
        public int id;
        public double price;
        public double multiplier;
        public string scene;
        /// <summary>
        /// Binds this field to the JSON key prefab_prefix.
        /// </summary>
        [JsonProperty("prefab_prefix")]
        public string prefabPrefix;
    }
}
