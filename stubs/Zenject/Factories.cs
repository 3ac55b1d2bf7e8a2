// Stand-in for Zenject's placeholder factories: Create builds a new object through the container
// that made the factory, each call.
using System;

namespace Zenject
{
    /// <summary>Set by the container when BindFactory makes the factory: the type Create builds.</summary>
    internal interface IFactory
    {
        Type ValueType { set; }
    }

    public class PlaceholderFactory<TValue> : IFactory
    {
        [Inject]
        private DiContainer Container { get; set; }
        private Type _valueType;

        Type IFactory.ValueType { set => _valueType = value; }

        public virtual TValue Create() => (TValue)PlaceholderFactories.Create(Container, _valueType ?? typeof(TValue), GetType());
    }

    public class PlaceholderFactory<TParam1, TParam2, TValue> : IFactory
    {
        [Inject]
        private DiContainer Container { get; set; }
        private Type _valueType;

        Type IFactory.ValueType { set => _valueType = value; }

        /// <summary>The parameters go to the constructor (matched by type) before the container's bindings.</summary>
        public virtual TValue Create(TParam1 param1, TParam2 param2) =>
            (TValue)PlaceholderFactories.Create(Container, _valueType ?? typeof(TValue), GetType(), param1, param2);
    }

    internal static class PlaceholderFactories
    {
        internal static object Create(DiContainer container, Type type, Type factory, params object[] args)
        {
            if (container == null)
            {
                throw new ZenjectException($"'{factory}' was not made by a container (bind it with BindFactory)");
            }
            return container.Instantiate(type, args);
        }
    }
}
