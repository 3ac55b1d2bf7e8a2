// Stand-in for Zenject's container: [Inject], DiContainer (bindings, resolving, constructor and
// member injection) and ZenjectException.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Zenject
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor | AttributeTargets.Parameter)]
    public sealed class InjectAttribute : Attribute
    {
        public object Id { get; set; }
    }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// One Bind call: the contracts it answers, its id, and how it provides (a new object, an
    /// instance, another binding, or a factory). A single binding caches its own instance.
    /// </summary>
    internal sealed class Binding
    {
        internal Type[] Contracts;
        internal object Id;
        internal Type Concrete;
        internal bool HasInstance;
        internal object Instance;
        internal bool FromResolve;
        internal object ResolveId;
        internal Type FactoryValue;
        internal bool Single;
        internal bool NonLazy;
        internal bool HasCached;
        internal object Cached;
        internal bool Building;

        internal bool Answers(Type contract, object id) => Equals(Id, id) && Contracts.Contains(contract);
    }

    public class DiContainer
    {
        private const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        private static readonly ConcurrentDictionary<Type, (List<MemberInfo> values, List<MethodInfo> methods)> _injectInfo =
            new ConcurrentDictionary<Type, (List<MemberInfo>, List<MethodInfo>)>();

        private readonly DiContainer _parent;
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly HashSet<object> _injected = new HashSet<object>(ReferenceEqualityComparer.Instance);

        /// <summary>A child container falls back to its parent for what it does not bind.</summary>
        public DiContainer(DiContainer parent = null)
        {
            _parent = parent;
        }

        // ---- binding ----

        /// <summary>Alone, a transient binding of TContract to itself.</summary>
        public ConcreteIdBinder<TContract> Bind<TContract>() => new ConcreteIdBinder<TContract>(Add(typeof(TContract)));

        /// <summary>One binding for every interface of T and T itself: they share its instance.</summary>
        public ConcreteBinder<T> BindAllInterfacesAndSelf<T>() =>
            new ConcreteBinder<T>(Add(typeof(T).GetInterfaces().Append(typeof(T)).ToArray()));

        /// <summary>Binds TFactory (one per binding); its Create builds a new TValue (or the To type) each call.</summary>
        public FactoryToBinder<TValue> BindFactory<TValue, TFactory>() where TFactory : PlaceholderFactory<TValue> =>
            BindFactory<TValue>(typeof(TFactory));

        public FactoryToBinder<TValue> BindFactory<TParam1, TParam2, TValue, TFactory>() where TFactory : PlaceholderFactory<TParam1, TParam2, TValue> =>
            BindFactory<TValue>(typeof(TFactory));

        private FactoryToBinder<TValue> BindFactory<TValue>(Type factory)
        {
            Binding binding = Add(factory);
            binding.Single = true;
            binding.FactoryValue = typeof(TValue);
            return new FactoryToBinder<TValue>(binding);
        }

        private Binding Add(params Type[] contracts)
        {
            var binding = new Binding { Contracts = contracts, Concrete = contracts[contracts.Length - 1] };
            _bindings.Add(binding);
            return binding;
        }

        /// <summary>Builds the NonLazy bindings; contexts call it once their installers have run.</summary>
        public void ResolveNonLazy()
        {
            foreach (Binding binding in _bindings.ToList())
            {
                if (binding.NonLazy) Provide(binding, null);
            }
        }

        // ---- resolving ----

        public TContract Resolve<TContract>() => (TContract)Resolve(typeof(TContract), null, null);

        public TContract Resolve<TContract>(object identifier) => (TContract)Resolve(typeof(TContract), identifier, null);

        /// <summary>What every unnamed binding of T gives: this container's bindings, then the parent's.</summary>
        public List<T> ResolveAll<T>() => ResolveAll(typeof(T), false).Cast<T>().ToList();

        internal List<object> ResolveAll(Type contract, bool localOnly)
        {
            var result = new List<object>();
            for (DiContainer c = this; c != null; c = localOnly ? null : c._parent)
            {
                foreach (Binding binding in c._bindings.ToList())
                {
                    if (binding.Answers(contract, null)) result.Add(c.Provide(binding, null));
                }
            }
            return result;
        }

        private object Resolve(Type contract, object id, Type injectee)
        {
            if (contract == typeof(DiContainer) && id == null) return this;
            for (DiContainer c = this; c != null; c = c._parent)
            {
                List<Binding> found = c._bindings.Where(b => b.Answers(contract, id)).ToList();
                if (found.Count > 1)
                {
                    throw new ZenjectException($"{Describe(contract, id, injectee)} is ambiguous: {found.Count} bindings match");
                }
                if (found.Count == 1) return c.Provide(found[0], injectee);
            }
            throw new ZenjectException($"Unable to resolve {Describe(contract, id, injectee)}: nothing is bound to it");
        }

        private static string Describe(Type contract, object id, Type injectee) =>
            $"'{contract}'" + (id != null ? $" with id '{id}'" : string.Empty) + (injectee != null ? $" (injecting into '{injectee}')" : string.Empty);

        private object Provide(Binding binding, Type injectee)
        {
            if (binding.HasCached) return binding.Cached;
            object result;
            if (binding.HasInstance)
            {
                result = binding.Instance;
                if (result != null && !IsInjected(result)) Inject(result);
            }
            else if (binding.FromResolve)
            {
                if (Equals(binding.Id, binding.ResolveId) && binding.Contracts.Contains(binding.Concrete))
                {
                    throw new ZenjectException($"'{binding.Concrete}' is bound FromResolve to itself");
                }
                result = Resolve(binding.Concrete, binding.ResolveId, injectee);
            }
            else
            {
                if (binding.Building)
                {
                    throw new ZenjectException($"Circular dependency while building '{binding.Concrete}'" + (injectee != null ? $" for '{injectee}'" : string.Empty));
                }
                binding.Building = true;
                try
                {
                    result = Instantiate(binding.Concrete, null, created =>
                    {
                        if (created is IFactory factory) factory.ValueType = binding.FactoryValue;
                        binding.Building = false;
                        Cache(binding, created);
                    });
                }
                finally
                {
                    binding.Building = false;
                }
            }
            Cache(binding, result);
            return result;
        }

        private static void Cache(Binding binding, object value)
        {
            if (!binding.Single) return;
            binding.Cached = value;
            binding.HasCached = true;
        }

        // ---- creating and injecting ----

        /// <summary>
        /// A new object of the type: the [Inject] constructor, else the public one with the most
        /// parameters; arguments come from extraArgs (matched by type, each used once), then from
        /// the container. Then its members are injected.
        /// </summary>
        internal object Instantiate(Type type, object[] extraArgs, Action<object> created = null)
        {
            if (typeof(Component).IsAssignableFrom(type))
            {
                throw new ZenjectException($"Cannot create '{type}' with new: it is a component; bind an existing one with FromInstance");
            }
            if (type.IsAbstract || type.IsInterface)
            {
                throw new ZenjectException($"Cannot create '{type}': it is abstract or an interface; bind it To a concrete type");
            }
            ConstructorInfo[] all = type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            ConstructorInfo ctor = all.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute)))
                ?? all.Where(c => c.IsPublic).OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null)
            {
                throw new ZenjectException($"Cannot create '{type}': it has no public constructor");
            }
            var args = new Args(extraArgs);
            object[] values = ctor.GetParameters()
                .Select(p => ResolveFor(p.ParameterType, p.GetCustomAttribute<InjectAttribute>()?.Id, args, type))
                .ToArray();
            object obj = ctor.Invoke(BindingFlags.DoNotWrapExceptions, null, values, null);
            created?.Invoke(obj);
            InjectMembers(obj, args);
            return obj;
        }

        /// <summary>A new object of the type, created and injected by the container.</summary>
        public T Instantiate<T>() => (T)Instantiate(typeof(T), null);

        /// <summary>Fills the [Inject] fields and properties of the object and its base classes, then calls its [Inject] methods.</summary>
        public void Inject(object injectable) => InjectMembers(injectable, new Args(null));

        /// <summary>Injects every MonoBehaviour on the object and its children, inactive ones included.</summary>
        public void InjectGameObject(GameObject gameObject)
        {
            foreach (MonoBehaviour mb in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                Inject(mb);
            }
        }

        /// <summary>A context's pass over its objects: skips those this container (or a parent) already injected.</summary>
        internal void InjectHierarchy(GameObject root)
        {
            foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
            {
                if (!IsInjected(mb)) Inject(mb);
            }
        }

        private bool IsInjected(object obj)
        {
            for (DiContainer c = this; c != null; c = c._parent)
            {
                if (c._injected.Contains(obj)) return true;
            }
            return false;
        }

        private void InjectMembers(object obj, Args args)
        {
            _injected.Add(obj);
            Type type = obj.GetType();
            (List<MemberInfo> values, List<MethodInfo> methods) = _injectInfo.GetOrAdd(type, FindInjectMembers);
            foreach (MemberInfo member in values)
            {
                object id = member.GetCustomAttribute<InjectAttribute>().Id;
                if (member is FieldInfo field)
                {
                    field.SetValue(obj, ResolveFor(field.FieldType, id, args, type));
                    continue;
                }
                var property = (PropertyInfo)member;
                MethodInfo setter = property.GetSetMethod(true);
                if (setter == null)
                {
                    throw new ZenjectException($"[Inject] property '{type}.{property.Name}' has no setter");
                }
                setter.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, new[] { ResolveFor(property.PropertyType, id, args, type) }, null);
            }
            foreach (MethodInfo method in methods)
            {
                object[] parameters = method.GetParameters()
                    .Select(p => ResolveFor(p.ParameterType, p.GetCustomAttribute<InjectAttribute>()?.Id, args, type))
                    .ToArray();
                method.Invoke(obj, BindingFlags.DoNotWrapExceptions, null, parameters, null);
            }
        }

        /// <summary>[Inject] fields and properties, base classes first; then [Inject] methods, base classes first.</summary>
        private static (List<MemberInfo>, List<MethodInfo>) FindInjectMembers(Type type)
        {
            var levels = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                levels.Push(t);
            }
            var values = new List<MemberInfo>();
            var methods = new List<MethodInfo>();
            foreach (Type t in levels)
            {
                values.AddRange(t.GetFields(Members).Where(f => f.IsDefined(typeof(InjectAttribute))));
                values.AddRange(t.GetProperties(Members).Where(p => p.IsDefined(typeof(InjectAttribute))));
                methods.AddRange(t.GetMethods(Members).Where(m => m.IsDefined(typeof(InjectAttribute))));
            }
            return (values, methods);
        }

        private object ResolveFor(Type type, object id, Args args, Type injectee) =>
            id == null && args.Take(type, out object value) ? value : Resolve(type, id, injectee);

        /// <summary>The extra arguments of a creation; each is given to the first request of its type.</summary>
        private sealed class Args
        {
            private readonly List<object> _left;

            internal Args(object[] values) => _left = values?.ToList() ?? new List<object>();

            internal bool Take(Type type, out object value)
            {
                int index = _left.FindIndex(a => a != null && type.IsInstanceOfType(a));
                value = index >= 0 ? _left[index] : null;
                if (index >= 0) _left.RemoveAt(index);
                return index >= 0;
            }
        }
    }
}
