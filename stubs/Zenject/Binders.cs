// Stand-in for Zenject's fluent binders: each step of a Bind chain (WithId, To, FromInstance,
// FromResolve, AsSingle, NonLazy) sets part of the one binding it was made for.
using System;
using System.Linq;

namespace Zenject
{
    public class NonLazyBinder
    {
        internal readonly Binding binding;

        internal NonLazyBinder(Binding binding)
        {
            this.binding = binding;
        }

        /// <summary>Builds the instance when installation ends, even if nothing asks for it.</summary>
        public void NonLazy() => binding.NonLazy = true;
    }

    public class ScopeBinder : NonLazyBinder
    {
        internal ScopeBinder(Binding binding) : base(binding)
        {
        }

        /// <summary>This binding keeps one instance of its own (another AsSingle binding of the same type has another).</summary>
        public NonLazyBinder AsSingle()
        {
            binding.Single = true;
            return this;
        }
    }

    public class FromBinder : ScopeBinder
    {
        internal FromBinder(Binding binding) : base(binding)
        {
        }

        public ScopeBinder FromInstance(object instance)
        {
            Type type = instance?.GetType();
            if (type != null && !binding.Contracts.Append(binding.Concrete).All(c => c.IsAssignableFrom(type)))
            {
                throw new ZenjectException($"FromInstance: '{type}' is not a '{binding.Concrete}'");
            }
            binding.HasInstance = true;
            binding.Instance = instance;
            return this;
        }

        /// <summary>Gives whatever the binding of the To type with that id (none: the unnamed one) gives, looked up at each resolve.</summary>
        public ScopeBinder FromResolve(object subIdentifier = null)
        {
            binding.FromResolve = true;
            binding.ResolveId = subIdentifier;
            return this;
        }
    }

    public class ConcreteBinder<TContract> : FromBinder
    {
        internal ConcreteBinder(Binding binding) : base(binding)
        {
        }

        public FromBinder To<TConcrete>() where TConcrete : TContract
        {
            binding.Concrete = typeof(TConcrete);
            return this;
        }
    }

    public class ConcreteIdBinder<TContract> : ConcreteBinder<TContract>
    {
        internal ConcreteIdBinder(Binding binding) : base(binding)
        {
        }

        /// <summary>Only requests with this id (Resolve(id), [Inject(Id = id)]) find the binding.</summary>
        public ConcreteBinder<TContract> WithId(object id)
        {
            binding.Id = id;
            return this;
        }
    }

    public class FactoryToBinder<TValue>
    {
        private readonly Binding _binding;

        internal FactoryToBinder(Binding binding)
        {
            _binding = binding;
        }

        /// <summary>The factory's Create builds this type instead of TValue.</summary>
        public void To<TConcrete>() where TConcrete : TValue => _binding.FactoryValue = typeof(TConcrete);
    }
}
