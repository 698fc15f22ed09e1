using System;
using System.Collections.Generic;

namespace ObviLio.Utilities
{
    /// <summary>
    /// Service locator: one instance per type, created on first Resolve.
    /// </summary>
    public static class ServiceContainer
    {
        static readonly Dictionary<Type, Lazy<object>> services = new Dictionary<Type, Lazy<object>>();

        public static void Register<T>(Func<T> factory)
        {
            lock (services)
            {
                services[typeof(T)] = new Lazy<object>(() => factory());
            }
        }

        public static void Register<T>() where T : new()
        {
            Register<T>(() => new T());
        }

        /// <summary>
        /// Null (default) for a type never registered.
        /// </summary>
        public static T Resolve<T>()
        {
            Lazy<object> service;
            lock (services)
            {
                if (!services.TryGetValue(typeof(T), out service))
                {
                    return default(T);
                }
            }
            return (T)service.Value;
        }
    }
}
