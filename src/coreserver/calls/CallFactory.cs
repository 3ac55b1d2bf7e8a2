using System;
using Zenject;

namespace zaltanix.coreserver.calls
{
    public class CallCreator<T> : PlaceholderFactory<T> where T : CallBase
    {
    }

    /// <summary>Makes a new call each time, injected by the container that made the factory.</summary>
    public class CallFactory
    {
        [Inject] private DiContainer _container;

        public T Create<T>() where T : CallBase
        {
            T call = Activator.CreateInstance<T>();
            _container.Inject(call);
            return call;
        }
    }
}
