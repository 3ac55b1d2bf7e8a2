/*
 * Builds Resources paths for market and parking prefabs from an optional evolution prefix and a
 * level, and loads the prefabs. The Find and Load methods fall back one level at a time when a
 * path has no asset. They return the nearest lower level that exists, or an empty string or null
 * once the level drops below 0.
 */
using UnityEngine;

namespace Zaltanix.IdleMarket.Utils
{
    using System;
    using System.Text;

    public static class ResourcesUtils
    {
        /// <summary>
        /// Uses Resources.Load itself, so checking a path loads the asset if it exists.
        /// </summary>
        public static bool Exist(string prefabPath)
        {
            return Resources.Load(prefabPath) != null;
        }

        /// <summary>
        /// A prefix of "gold" with 3 shops gives SuperMarket/market/market_gold_lvl_3; a null or
        /// empty prefix gives SuperMarket/market/market_lvl_3.
        /// </summary>
        public static string GenerateMarketPrefabPath(string evolutionPrefix, int shopsBuilt)
        {
            StringBuilder pathBuilder = new StringBuilder();
            pathBuilder.Append("SuperMarket/market/market_");
            if (!string.IsNullOrEmpty(evolutionPrefix))
            {
                pathBuilder.Append(evolutionPrefix);
                pathBuilder.Append("_");
            }

            pathBuilder.Append("lvl_");
            pathBuilder.Append(shopsBuilt);

            return pathBuilder.ToString();
        }

        /// <summary>
        /// Follows the same pattern under SuperMarket/parking/parking_, for example parking_lvl_2
        /// when there is no prefix.
        /// </summary>
        public static string GenerateParkingPrefabPath(string evolutionPrefix, int level)
        {
            StringBuilder pathBuilder = new StringBuilder();
            pathBuilder.Append("SuperMarket/parking/parking_");
            if (!string.IsNullOrEmpty(evolutionPrefix))
            {
                pathBuilder.Append(evolutionPrefix);
                pathBuilder.Append("_");
            }
            pathBuilder.Append("lvl_");
            pathBuilder.Append(level);

            return pathBuilder.ToString();
        }

        /// <summary>
        /// If only levels 0 to 2 exist, a request for 5 logs three warnings and returns the level 2
        /// path. The recursion depth grows with the number of missing levels.
        /// </summary>
        public static string FindMarketPrefabPath(string evolutionPrefix, int shopsBuilt)
        {
            if (shopsBuilt < 0)
            {
                return string.Empty;
            }

            string prefabPath = GenerateMarketPrefabPath(evolutionPrefix, shopsBuilt);
            if (!Exist(prefabPath))
            {
                Debug.LogWarning($"#Resources# No market prefab exists at path {prefabPath}. Trying with the previous one.");
                return FindMarketPrefabPath(evolutionPrefix, shopsBuilt - 1);
            }

            return prefabPath;
        }

        /// <summary>
        /// Mirrors FindMarketPrefabPath for parking levels.
        /// </summary>
        public static string FindParkingPrefabPath(string evolutionPrefix, int level)
        {
            if (level < 0)
            {
                return string.Empty;
            }

            string prefabPath = GenerateParkingPrefabPath(evolutionPrefix, level);
            if (!Exist(prefabPath))
            {
                Debug.LogWarning($"#Resources# No parking prefab exists at path {prefabPath}. Trying with the previous one.");
                return FindParkingPrefabPath(evolutionPrefix, level - 1);
            }

            return prefabPath;
        }

        /// <summary>
        /// Each missing level logs twice, once here and once in LoadPrefab. A negative start
        /// returns null without loading anything.
        /// </summary>
        public static GameObject LoadMarketPrefab(string evolutionPrefix, int shopsBuilt)
        {
            if (shopsBuilt < 0)
            {
                return null;
            }

            GameObject prefab = LoadPrefab(GenerateMarketPrefabPath(evolutionPrefix, shopsBuilt));
            if (prefab == null)
            {
                Debug.LogWarning($"#Resources# Missing market prefab for {shopsBuilt} shops with prefix {evolutionPrefix}. Trying to load previous prefab.");
                return LoadMarketPrefab(evolutionPrefix, shopsBuilt - 1);
            }

            return prefab;
        }

        public static GameObject LoadParkingPrefab(string evolutionPrefix, int level)
        {
            if (level < 0)
            {
                return null;
            }

            GameObject prefab = LoadPrefab(GenerateParkingPrefabPath(evolutionPrefix, level));
            if (prefab == null)
            {
                Debug.LogWarning($"#Resources# Missing parking prefab for level {level} with prefix {evolutionPrefix}. Trying to load previous prefab.");
                return LoadParkingPrefab(evolutionPrefix, level - 1);
            }

            return prefab;
        }

        public static GameObject LoadPrefab(string prefabPath)
        {
            return LoadPrefab<GameObject>(prefabPath);
        }

        /// <summary>
        /// Returns null with a warning when nothing of type T is found at the path.
        /// </summary>
        public static T LoadPrefab<T>(string prefabPath) where T: UnityEngine.Object
        {
            T prefab = Resources.Load<T>(prefabPath);
            if (prefab == null)
            {
                Debug.LogWarning($"#Resources# No prefab found in resources at path {prefabPath}");
            }

            return prefab;
        }
    }
}
