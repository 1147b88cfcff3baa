// Library replacement (working): a small VContainer. Field injection of [Inject] fields, singletons
// built on first resolve, instances, parent scopes, IPostTickable entry points.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace VContainer
{
    public enum Lifetime
    {
        Transient,
        Singleton,
        Scoped,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method | AttributeTargets.Constructor)]
    public sealed class InjectAttribute : Attribute
    {
    }

    public class VContainerException : Exception
    {
        public VContainerException(Type type, string message) : base(message)
        {
            InvalidType = type;
        }

        public Type InvalidType { get; }
    }

    public interface IObjectResolver
    {
        object Resolve(Type type);
        void Inject(object instance);
    }

    public static class ObjectResolverExtensions
    {
        public static T Resolve<T>(this IObjectResolver resolver) => (T)resolver.Resolve(typeof(T));
    }

    public sealed class RegistrationBuilder
    {
        internal readonly Type ImplementationType;
        internal readonly bool IsInstance;
        internal readonly object Instance;
        internal readonly bool InjectInstance;
        internal readonly List<Type> InterfaceTypes = new();

        internal RegistrationBuilder(Type implementationType)
        {
            ImplementationType = implementationType;
        }

        /// <summary>An instance registration; a null instance resolves as null.</summary>
        internal RegistrationBuilder(Type implementationType, object instance, bool injectInstance)
        {
            ImplementationType = implementationType;
            IsInstance = true;
            Instance = instance;
            InjectInstance = injectInstance;
        }

        public RegistrationBuilder As<TInterface>()
        {
            InterfaceTypes.Add(typeof(TInterface));
            return this;
        }

        public RegistrationBuilder AsImplementedInterfaces()
        {
            InterfaceTypes.AddRange(ImplementationType.GetInterfaces());
            return this;
        }

        internal IEnumerable<Type> Keys => InterfaceTypes.Count > 0 ? InterfaceTypes : new[] { ImplementationType };
    }

    public interface IContainerBuilder
    {
        RegistrationBuilder Register<T>(Lifetime lifetime);
        RegistrationBuilder RegisterInstance<T>(T instance);
        void RegisterBuildCallback(Action<IObjectResolver> callback);
    }

    public sealed class ContainerBuilder : IContainerBuilder
    {
        internal readonly List<RegistrationBuilder> Registrations = new();
        internal readonly List<Action<IObjectResolver>> BuildCallbacks = new();

        /// <summary>
        /// The lifetime argument is ignored: every registration in this stub is built once on first
        /// resolve and cached per container, whereas VContainer builds a new Transient object on
        /// each resolve and one Scoped object per scope.
        /// </summary>
        public RegistrationBuilder Register<T>(Lifetime lifetime) => Add(new RegistrationBuilder(typeof(T)));

        public RegistrationBuilder RegisterInstance<T>(T instance) =>
            Add(new RegistrationBuilder(typeof(T), instance, false));

        internal RegistrationBuilder RegisterInjectedInstance<T>(T instance) =>
            Add(new RegistrationBuilder(typeof(T), instance, true));

        private RegistrationBuilder Add(RegistrationBuilder registration)
        {
            Registrations.Add(registration);
            return registration;
        }

        public void RegisterBuildCallback(Action<IObjectResolver> callback) => BuildCallbacks.Add(callback);

        public IObjectResolver Build(IObjectResolver parent = null)
        {
            var container = new Container(this, (Container)parent);
            foreach (var r in Registrations.Where(r => r.Instance != null && r.InjectInstance)) container.Inject(r.Instance);
            foreach (var r in Registrations.Where(r => r.Keys.Contains(typeof(Unity.IPostTickable)))) container.Resolve(r.Keys.First());
            foreach (var callback in BuildCallbacks) callback(container);
            return container;
        }
    }

    internal sealed class Container : IObjectResolver
    {
        private readonly Container _parent;
        private readonly Dictionary<Type, RegistrationBuilder> _registrations = new();
        private readonly Dictionary<RegistrationBuilder, object> _singletons = new();

        internal Container(ContainerBuilder builder, Container parent)
        {
            _parent = parent;
            foreach (var r in builder.Registrations)
            {
                if (r.IsInstance) _singletons[r] = r.Instance;
                foreach (var key in r.Keys) _registrations[key] = r;
            }
        }

        internal IEnumerable<object> Singletons => _singletons.Values;

        public object Resolve(Type type)
        {
            if (type == typeof(IObjectResolver)) return this;
            if (_registrations.TryGetValue(type, out var r))
            {
                if (_singletons.TryGetValue(r, out var existing)) return existing;
                var created = Create(r.ImplementationType);
                _singletons[r] = created;
                Inject(created);
                return created;
            }

            if (_parent != null) return _parent.Resolve(type);
            throw new VContainerException(type, $"No such registration of type: {type}");
        }

        private object Create(Type type)
        {
            // Takes the public constructor with the most parameters and ignores [Inject] on
            // constructors, which VContainer uses to choose one; a type with no public constructor
            // is built through its non-public parameterless one.
            var ctor = type.GetConstructors().OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (ctor == null) return Activator.CreateInstance(type, true);
            return ctor.Invoke(ctor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray());
        }

        public void Inject(object instance)
        {
            for (var t = instance.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                // Only fields are injected in this stub, though the attribute allows properties
                // and methods, which VContainer also injects.
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(InjectAttribute))) f.SetValue(instance, Resolve(f.FieldType));
                }
            }
        }
    }
}

namespace VContainer.Unity
{
    using UnityEngine;

    public interface IPostTickable
    {
        void PostTick();
    }

    [DefaultExecutionOrder(-5000)]
    public class LifetimeScope : MonoBehaviour
    {
        public IObjectResolver Container { get; private set; }

        protected virtual void Awake()
        {
            Build();
        }

        public void Build()
        {
            if (Container != null) return;
            var builder = new ContainerBuilder();
            Configure(builder);
            Container = builder.Build(FindParent()?.Container);
        }

        private LifetimeScope FindParent()
        {
            if (gameObject.scene == Scene.DontDestroyOnLoadScene) return null;
            return EngineLoop.Objects.Where(g => g.scene == Scene.DontDestroyOnLoadScene)
                .Select(g => g.GetComponent<LifetimeScope>()).FirstOrDefault(s => s != null && s != this);
        }

        protected virtual void Configure(IContainerBuilder builder)
        {
        }

        private void LateUpdate()
        {
            if (Container is not VContainer.Container c) return;
            foreach (var tickable in c.Singletons.OfType<IPostTickable>().ToArray()) tickable.PostTick();
        }

        /// <summary>
        /// Empty in this stub; VContainer's LifetimeScope disposes its container when destroyed.
        /// </summary>
        protected virtual void OnDestroy()
        {
        }
    }

    public static class ContainerBuilderUnityExtensions
    {
        /// <summary>Registers a scene component; unlike RegisterInstance, the component is injected.</summary>
        public static RegistrationBuilder RegisterComponent<T>(this IContainerBuilder builder, T component) =>
            ((ContainerBuilder)builder).RegisterInjectedInstance(component);
    }
}
