// Stand-in for Zenject: the dependency-injection container, its fluent bindings and [Inject].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Zenject
{
    /// <summary>
    /// Properties and parameters cannot carry this attribute, and it has no Id or Optional
    /// settings, unlike Zenject's own. Only fields and methods are injected.
    /// </summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Field)]
    public class InjectAttribute : Attribute { }

    public class ZenjectException : Exception
    {
        public ZenjectException(string message) : base(message) { }
    }

    /// <summary>What is being resolved and for whom (handed to FromMethod).</summary>
    public class InjectContext
    {
        public DiContainer Container;
        public Type MemberType;
        public Type ObjectType;
    }

    internal enum Source { New, Instance, Method, Component, Prefab }

    internal enum Scope { Transient, Cached, Single }

    internal class Binding
    {
        public Type Concrete;
        public Source Source;
        public Scope Scope;
        public object Arg; // the instance, method, GameObject or prefab
        public string Name;
        public Transform Parent;
        public bool NonLazy, Building, HasCached;
        public object Cached;
    }

    /// <summary>Fluent binder returned by Bind; every step edits the one binding.</summary>
    public class Binder<TContract>
    {
        internal readonly Binding B;
        internal Binder(Binding b) => B = b;

        public Binder<TContract> To<TConcrete>() where TConcrete : TContract
        {
            B.Concrete = typeof(TConcrete);
            return this;
        }

        private Binder<TContract> From(Source source, object arg)
        {
            B.Source = source;
            B.Arg = arg;
            return this;
        }

        public Binder<TContract> FromInstance(TContract instance) => From(Source.Instance, instance);
        public Binder<TContract> FromMethod(Func<InjectContext, TContract> method) => From(Source.Method, (Func<InjectContext, object>)(c => method(c)));
        /// <summary>The component of the bound type on the object, added when missing.</summary>
        public Binder<TContract> FromComponent(GameObject gameObject) => From(Source.Component, gameObject);
        /// <summary>A new copy of the prefab (GameObject or component), injected, giving its component of the bound type.</summary>
        public Binder<TContract> FromPrefab(Object prefab) => From(Source.Prefab, prefab);
        public Binder<TContract> FromComponentInNewPrefab(Object prefab) => From(Source.Prefab, prefab);

        public Binder<TContract> WithGameObjectName(string name)
        {
            B.Name = name;
            return this;
        }

        public Binder<TContract> UnderTransform(Transform parent)
        {
            B.Parent = parent;
            return this;
        }

        public Binder<TContract> AsSingle() { B.Scope = Scope.Single; return this; }
        public Binder<TContract> AsCached() { B.Scope = Scope.Cached; return this; }
        public Binder<TContract> AsTransient() { B.Scope = Scope.Transient; return this; }
        public void NonLazy() => B.NonLazy = true;
    }

    public class DiContainer
    {
        private readonly Dictionary<Type, List<Binding>> _bindings = new Dictionary<Type, List<Binding>>();
        private readonly List<Binding> _all = new List<Binding>();
        private readonly Dictionary<(Type, object), object> _singles = new Dictionary<(Type, object), object>();
        private readonly ConditionalWeakTable<object, object> _injected = new ConditionalWeakTable<object, object>();

        public DiContainer() => BindInstance(this);

        public Binder<T> Bind<T>() => new Binder<T>(Add(typeof(T), new[] { typeof(T) }));

        public Binder<T> BindAllInterfacesAndSelf<T>() => new Binder<T>(Add(typeof(T), typeof(T).GetInterfaces().Concat(new[] { typeof(T) })));

        public Binder<T> BindInstance<T>(T instance) => Bind<T>().FromInstance(instance);

        /// <summary>One shared instance of the signal for every injection.</summary>
        public Binder<T> BindSignal<T>() => Bind<T>().AsSingle();

        /// <summary>Binds the factory; its Create builds a new TValue through this container.</summary>
        public Binder<TFactory> BindFactory<TValue, TFactory>() where TFactory : Factory<TValue> => Bind<TFactory>().AsCached();

        private Binding Add(Type concrete, IEnumerable<Type> contracts)
        {
            var b = new Binding { Concrete = concrete };
            foreach (Type t in contracts)
            {
                if (!_bindings.TryGetValue(t, out List<Binding> list)) _bindings[t] = list = new List<Binding>();
                list.Add(b);
            }
            _all.Add(b);
            return b;
        }

        public T Resolve<T>() => (T)Resolve(typeof(T), null);

        public object Resolve(Type type, InjectContext context)
        {
            string who = context?.ObjectType != null ? " while injecting " + context.ObjectType : "";
            // Members and constructor arguments are resolved here, so a List<T> is looked up as a
            // contract of its own and throws unless List<T> itself is bound. Zenject instead fills
            // the list with every binding of T.
            if (!_bindings.TryGetValue(type, out List<Binding> bindings) || bindings.Count == 0)
                throw new ZenjectException("Unable to resolve " + type + who);
            if (bindings.Count > 1) throw new ZenjectException("Found multiple bindings of " + type + who);
            return Get(bindings[0], context ?? new InjectContext { Container = this, MemberType = type });
        }

        internal List<object> ResolveAll(Type type) =>
            _bindings.TryGetValue(type, out List<Binding> list) ? list.Select(b => Get(b, new InjectContext { Container = this, MemberType = type })).ToList() : new List<object>();

        internal void ResolveNonLazy()
        {
            foreach (Binding b in _all.Where(b => b.NonLazy).ToList()) Get(b, new InjectContext { Container = this, MemberType = b.Concrete });
        }

        private object Get(Binding b, InjectContext context)
        {
            var key = (b.Concrete, b.Source == Source.New ? null : b.Arg);
            if (b.Scope == Scope.Single && _singles.TryGetValue(key, out object single)) return single;
            if (b.Scope == Scope.Cached && b.HasCached) return b.Cached;
            if (b.Building) throw new ZenjectException("Circular dependency on " + b.Concrete);
            void Keep(object o)
            {
                if (b.Scope == Scope.Single) _singles[key] = o;
                else if (b.Scope == Scope.Cached) (b.HasCached, b.Cached) = (true, o);
            }
            b.Building = true;
            try
            {
                object result;
                switch (b.Source)
                {
                    case Source.Instance:
                        Inject(result = b.Arg);
                        break;
                    case Source.Method:
                        result = ((Func<InjectContext, object>)b.Arg)(context);
                        break;
                    case Source.Component:
                        var go = (GameObject)b.Arg;
                        result = go.GetComponent(b.Concrete) ?? go.AddComponent(b.Concrete);
                        Inject(result);
                        break;
                    case Source.Prefab:
                        GameObject copy = InstantiatePrefab((Object)b.Arg, b.Parent, b.Name);
                        result = b.Concrete == typeof(GameObject) ? copy
                            : copy.GetComponentsInChildren<Component>(true).FirstOrDefault(b.Concrete.IsInstanceOfType)
                              ?? throw new ZenjectException("Prefab " + copy.name + " has no " + b.Concrete);
                        break;
                    default:
                        return Instantiate(b.Concrete, Keep);
                }
                Keep(result);
                return result;
            }
            finally
            {
                b.Building = false;
            }
        }

        /// <summary>Builds an object through its [Inject] (or widest public) constructor, then injects it.</summary>
        internal object Instantiate(Type type, Action<object> made = null)
        {
            if (typeof(Object).IsAssignableFrom(type)) throw new ZenjectException("Cannot new up the engine object " + type + "; bind it From a component, prefab or instance");
            ConstructorInfo[] ctors = type.GetConstructors();
            ConstructorInfo ctor = ctors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), true))
                ?? ctors.OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            object obj = ctor == null ? Activator.CreateInstance(type) : ctor.Invoke(Args(ctor, type));
            made?.Invoke(obj);
            Inject(obj);
            return obj;
        }

        private object[] Args(MethodBase method, Type owner) =>
            method.GetParameters().Select(p => Resolve(p.ParameterType, new InjectContext { Container = this, MemberType = p.ParameterType, ObjectType = owner })).ToArray();

        /// <summary>Fills the [Inject] fields (base classes too), then calls the [Inject] methods; once per object.</summary>
        public void Inject(object obj)
        {
            if (obj == null || _injected.TryGetValue(obj, out _)) return;
            _injected.Add(obj, null);
            Type type = obj.GetType();
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType) chain.Insert(0, t);
            const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(flags).Where(f => f.IsDefined(typeof(InjectAttribute), true)))
                    f.SetValue(obj, Resolve(f.FieldType, new InjectContext { Container = this, MemberType = f.FieldType, ObjectType = type }));
            }
            foreach (Type t in chain)
            {
                foreach (MethodInfo m in t.GetMethods(flags).Where(m => m.IsDefined(typeof(InjectAttribute), true)))
                    m.Invoke(obj, Args(m, type));
            }
        }

        /// <summary>
        /// Copies the prefab as an inactive object, injects every MonoBehaviour of the copy, then activates it,
        /// so that Awake already sees the injected members.
        /// </summary>
        internal GameObject InstantiatePrefab(Object prefab, Transform parent, string name)
        {
            GameObject source = prefab as GameObject ?? (prefab as Component)?.gameObject
                ?? throw new ZenjectException("No prefab given to a FromPrefab binding");
            bool active = source.activeSelf;
            GameObject copy;
            source.SetActive(false);
            try
            {
                copy = parent != null ? Object.Instantiate(source, parent) : Object.Instantiate(source);
            }
            finally
            {
                source.SetActive(active);
            }
            if (name != null) copy.name = name;
            foreach (MonoBehaviour mb in copy.GetComponentsInChildren<MonoBehaviour>(true)) Inject(mb);
            copy.SetActive(active);
            return copy;
        }
    }
}
