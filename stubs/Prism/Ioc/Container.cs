// Small working replacement of Prism's container abstraction (Prism.Ioc, Prism.Modularity); the
// container hands on to Unity.
using System;
using Unity;
using Unity.Lifetime;

namespace Prism.Ioc
{
    /// <summary>
    /// Registers types in the container.
    /// </summary>
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);

        IContainerRegistry RegisterSingleton(Type from, Type to);

        IContainerRegistry Register(Type from, Type to);

        IContainerRegistry Register(Type from, Type to, string name);

        /// <summary>
        /// Registers the type under the name; the factory makes each instance.
        /// </summary>
        IContainerRegistry Register(Type type, string name, Func<IContainerProvider, object> factoryMethod);
    }

    /// <summary>
    /// Resolves types from the container.
    /// </summary>
    public interface IContainerProvider
    {
        object Resolve(Type type);

        object Resolve(Type type, string name);
    }

    /// <summary>
    /// The generic forms of the registry's and provider's calls.
    /// </summary>
    public static class ContainerExtensions
    {
        public static IContainerRegistry RegisterInstance<T>(this IContainerRegistry registry, T instance) => registry.RegisterInstance(typeof(T), instance);

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.RegisterSingleton(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo));

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom => registry.Register(typeof(TFrom), typeof(TTo), name);

        public static T Resolve<T>(this IContainerProvider provider) => (T)provider.Resolve(typeof(T));

        public static T Resolve<T>(this IContainerProvider provider, string name) => (T)provider.Resolve(typeof(T), name);
    }
}

namespace Prism.Unity
{
    using Prism.Ioc;

    /// <summary>
    /// Prism's registry and provider over a Unity container.
    /// </summary>
    public class UnityContainerExtension : IContainerRegistry, IContainerProvider
    {
        public UnityContainerExtension() : this(new UnityContainer())
        {
        }

        public UnityContainerExtension(IUnityContainer container)
        {
            this.Instance = container;
            container.RegisterInstance<IContainerProvider>(this);
            container.RegisterInstance<IContainerRegistry>(this);
        }

        public IUnityContainer Instance { get; }

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            this.Instance.RegisterInstance(type, instance);
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            this.Instance.RegisterType(from, to, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to)
        {
            this.Instance.RegisterType(from, to);
            return this;
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            this.Instance.RegisterType(from, to, name);
            return this;
        }

        public IContainerRegistry Register(Type type, string name, Func<IContainerProvider, object> factoryMethod)
        {
            this.Instance.RegisterFactory(type, name, c => factoryMethod(this));
            return this;
        }

        public object Resolve(Type type) => this.Instance.Resolve(type);

        public object Resolve(Type type, string name) => this.Instance.Resolve(type, name);
    }
}

namespace Prism.Modularity
{
    using Prism.Ioc;

    /// <summary>
    /// A module the host loads: it registers its types, then is initialized.
    /// </summary>
    public interface IModule
    {
        void RegisterTypes(IContainerRegistry containerRegistry);

        void OnInitialized(IContainerProvider containerProvider);
    }
}
