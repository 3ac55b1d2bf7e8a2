using System.Collections;
using System.Collections.Generic;
using Zaltanix.Core.Game.Base.Warehouses;

namespace zaltanix.corebase
{
    /// <summary>
    /// An id → model store. Load registers a batch of models and then resolves each one's
    /// references, logging those that fail; Find gives null for an unknown id.
    /// </summary>
    public class DataWarehouse<T> : IWarehouse<T> where T : class
    {
        private readonly Dictionary<string, T> _models = new Dictionary<string, T>();

        public void Register(string id, T model)
        {
            _models[id] = model;
        }

        public void Load(IDictionary<string, T> models)
        {
            foreach (KeyValuePair<string, T> pair in models)
            {
                Register(pair.Key, pair.Value);
            }

            foreach (KeyValuePair<string, T> pair in _models)
            {
                if (!ResolveReferences(pair.Value))
                {
                    Debug.LogError($"#Warehouse# {GetType().Name} could not resolve the references of '{pair.Key}'");
                }
            }
        }

        public T Find(string id)
        {
            return id != null && _models.TryGetValue(id, out T model) ? model : null;
        }

        protected virtual bool ResolveReferences(T model)
        {
            return true;
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _models.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
