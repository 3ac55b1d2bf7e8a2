/*
 * Holds money van settings read from JSON by Newtonsoft.Json, with each field filled from the
 * snake_case key named in its JsonProperty attribute.
 */
using Newtonsoft.Json;

namespace Zaltanix.IdleMarket.Parking.MoneyVans
{
    public class MoneyVanStaticModel
    {
        [JsonProperty("cash_probability")] public float cashProbability;

        [JsonProperty("probabilities")] public float[] probabilities;

        [JsonProperty("min_amount")] public float[] minAmount;

        [JsonProperty("max_amount")] public float[] maxAmount;

        /// <summary>
        /// The wait_time keys fill the spawn delay fields, so the JSON names and the field names
        /// differ here.
        /// </summary>
        [JsonProperty("min_wait_time")] public float[] minSpawnDelay;

        [JsonProperty("max_wait_time")] public float[] maxSpawnDelay;

        [JsonProperty("start_time")] public float initialSpawnDelay;
    }
}
