/*
 * Pools scene objects by prefab name. getObject pops a deactivated instance from that name's stack
 * and reactivates it; otherwise it loads the prefab from Resources/Gameplay, instantiates it under
 * the pool, names it and injects it. unloadObject deactivates an instance and pushes it onto the
 * stack for the name recorded when it was created.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace Zaltanix.IdleMarket.Pool
{
    /// <summary>
    /// Objects by prefab name (the prefabs under Resources/Gameplay): a returned one is reused,
    /// otherwise a new one is made, injected, under this object.
    /// </summary>
    public class GameObjectPool : MonoBehaviour
    {
        [Inject] private DiContainer _container;
        /// <summary>
        /// Stacks, so the most recently returned instance is reused first.
        /// </summary>
        private readonly Dictionary<string, Stack<GameObject>> _free = new Dictionary<string, Stack<GameObject>>();
        /// <summary>
        /// Prefab name of each instance the pool created; it decides the stack on return.
        /// </summary>
        private readonly Dictionary<GameObject, string> _prefabOf = new Dictionary<GameObject, string>();

        public GameObject getObject(string prefabName)
        {
            if (_free.TryGetValue(prefabName, out Stack<GameObject> free) && free.Count > 0)
            {
                // Reused instances are not injected again; only a new instance gets injection.
                GameObject reused = free.Pop();
                reused.SetActive(true);
                return reused;
            }
            GameObject prefab = Resources.Load<GameObject>("Gameplay/" + prefabName);
            if (prefab == null)
            {
                Debug.LogError("#Pool# No prefab " + prefabName);
                // A missing prefab yields null, and Provide then returns null too.
                return null;
            }
            GameObject created = Instantiate(prefab, transform);
            created.name = prefabName;
            _prefabOf[created] = prefabName;
            _container.InjectGameObject(created);
            return created;
        }

        public T Provide<T>(string prefabName) where T : Component
        {
            return getObject(prefabName)?.GetComponent<T>();
        }

        public void unloadObject(GameObject instance)
        {
            instance.SetActive(false);
            // An instance the pool did not make falls back to its own name and joins the stack
            // under that name.
            string prefabName = _prefabOf.TryGetValue(instance, out string name) ? name : instance.name;
            if (!_free.TryGetValue(prefabName, out Stack<GameObject> free))
            {
                free = new Stack<GameObject>();
                _free[prefabName] = free;
            }
            free.Push(instance);
        }
    }
}
