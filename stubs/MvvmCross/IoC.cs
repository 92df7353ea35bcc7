// Stand-in for MvvmCross 4 (not served here): the IoC container, Mvx and the registration
// helpers that the app calls. Lazy singletons, factories and constructor injection, for real.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MvvmCross.Platform.IoC;

namespace MvvmCross.Platform.IoC
{
    public class MvxSimpleIoCContainer
    {
        private readonly Dictionary<Type, Func<object>> _resolvers = new Dictionary<Type, Func<object>>();

        public static MvxSimpleIoCContainer Instance { get; private set; } = new MvxSimpleIoCContainer();

        /// <summary>Starts an empty container, as each setup of the app does.</summary>
        public static MvxSimpleIoCContainer Initialize()
        {
            Instance = new MvxSimpleIoCContainer();
            return Instance;
        }

        public bool CanResolve(Type type)
        {
            lock (_resolvers) return _resolvers.ContainsKey(type);
        }

        public void RegisterResolver(Type type, Func<object> resolver)
        {
            lock (_resolvers) _resolvers[type] = resolver;
        }

        public void RegisterLazySingleton(Type type, Func<object> constructor)
        {
            var lazy = new Lazy<object>(constructor);
            RegisterResolver(type, () => lazy.Value);
        }

        public object Resolve(Type type)
        {
            Func<object> resolver;
            lock (_resolvers) _resolvers.TryGetValue(type, out resolver);
            if (resolver != null)
                return resolver();
            if (type.IsInterface || type.IsAbstract)
                throw new InvalidOperationException("Nothing is registered for " + type.FullName);
            // An unregistered concrete type is built here by constructor injection, anew on each
            // call; the MvvmCross container instead throws when asked for a type that nothing is
            // registered for.
            return IoCConstruct(type);
        }

        /// <summary>
        /// Builds the type through its widest public constructor whose parameters are all services
        /// (interfaces or classes, not values such as an id), resolving each parameter.
        /// </summary>
        public object IoCConstruct(Type type)
        {
            var constructor = type.GetConstructors()
                .Where(c => c.GetParameters().All(p => p.ParameterType.IsClass && p.ParameterType != typeof(string) || p.ParameterType.IsInterface))
                .OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
                throw new InvalidOperationException("No public constructor on " + type.FullName);
            var arguments = constructor.GetParameters().Select(p => Resolve(p.ParameterType)).ToArray();
            return constructor.Invoke(arguments);
        }
    }

    public class ServiceTypeAndImplementationTypePair
    {
        public ServiceTypeAndImplementationTypePair(List<Type> serviceTypes, Type implementationType)
        {
            ServiceTypes = serviceTypes;
            ImplementationType = implementationType;
        }

        public List<Type> ServiceTypes { get; }

        public Type ImplementationType { get; }
    }

    public static class MvxTypeExtensions
    {
        public static IEnumerable<Type> EndingWith(this IEnumerable<Type> types, string suffix)
        {
            return types.Where(t => t.Name.EndsWith(suffix, StringComparison.Ordinal));
        }

        public static IEnumerable<ServiceTypeAndImplementationTypePair> AsInterfaces(this IEnumerable<Type> types)
        {
            return types.Select(t => new ServiceTypeAndImplementationTypePair(t.GetInterfaces().ToList(), t));
        }

        /// <summary>One instance per implementation, built on first resolve of any of its interfaces.</summary>
        public static void RegisterAsLazySingleton(this IEnumerable<ServiceTypeAndImplementationTypePair> pairs)
        {
            foreach (var pair in pairs)
            {
                var implementation = pair.ImplementationType;
                var lazy = new Lazy<object>(() => Mvx.IocConstruct(implementation));
                foreach (var serviceType in pair.ServiceTypes)
                    MvxSimpleIoCContainer.Instance.RegisterResolver(serviceType, () => lazy.Value);
            }
        }
    }
}

namespace MvvmCross.Platform
{
    public static class Mvx
    {
        private static MvxSimpleIoCContainer Container => MvxSimpleIoCContainer.Instance;

        public static T Resolve<T>() where T : class
        {
            return (T)Container.Resolve(typeof(T));
        }

        public static bool CanResolve(Type type)
        {
            return Container.CanResolve(type);
        }

        public static object Resolve(Type type)
        {
            return Container.Resolve(type);
        }

        public static object IocConstruct(Type type)
        {
            return Container.IoCConstruct(type);
        }

        public static void RegisterType<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            Container.RegisterResolver(typeof(TInterface), () => Container.IoCConstruct(typeof(TType)));
        }

        public static void RegisterType<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Container.RegisterResolver(typeof(TInterface), () => constructor());
        }

        public static void RegisterSingleton<TInterface>(TInterface instance) where TInterface : class
        {
            Container.RegisterResolver(typeof(TInterface), () => instance);
        }

        public static void LazyConstructAndRegisterSingleton<TInterface>(Func<TInterface> constructor) where TInterface : class
        {
            Container.RegisterLazySingleton(typeof(TInterface), () => constructor());
        }

        public static void LazyConstructAndRegisterSingleton<TInterface, TType>() where TInterface : class where TType : class, TInterface
        {
            Container.RegisterLazySingleton(typeof(TInterface), () => Container.IoCConstruct(typeof(TType)));
        }
    }
}
