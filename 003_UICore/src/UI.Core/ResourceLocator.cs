using System;
using System.Collections.Concurrent;
using System.Linq;

namespace UI.Core
{
    /// <summary>
    /// Service locator: gives the registered instance of a service, or builds the registered (or asked) class through its
    /// constructor, the constructor's parameters being located the same way. The program registers its services at its start.
    /// </summary>
    public static class ResourceLocator
    {
        private static readonly ConcurrentDictionary<Type, Func<object>> Factories = new ConcurrentDictionary<Type, Func<object>>();

        /// <summary>
        /// A new <typeparamref name="TImplementation"/> each time <typeparamref name="TService"/> is asked for
        /// </summary>
        public static void Register<TService, TImplementation>() where TImplementation : TService
        {
            Factories[typeof(TService)] = () => Create(typeof(TImplementation));
        }

        /// <summary>
        /// One <typeparamref name="TImplementation"/>, built when <typeparamref name="TService"/> is first asked for
        /// </summary>
        public static void RegisterSingleton<TService, TImplementation>() where TImplementation : TService
        {
            var instance = new Lazy<object>(() => Create(typeof(TImplementation)));
            Factories[typeof(TService)] = () => instance.Value;
        }

        public static void RegisterSingleton<TService>(TService instance)
        {
            Factories[typeof(TService)] = () => instance;
        }

        public static T GetInstance<T>()
        {
            return (T)GetInstance(typeof(T));
        }

        private static object GetInstance(Type type)
        {
            return Factories.TryGetValue(type, out var factory) ? factory() : Create(type);
        }

        private static object Create(Type type)
        {
            var constructor = type.GetConstructors().OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
            if (type.IsAbstract || constructor == null)
            {
                throw new InvalidOperationException($"No registration for {type.FullName}");
            }

            return constructor.Invoke(constructor.GetParameters().Select(x => GetInstance(x.ParameterType)).ToArray());
        }
    }
}
