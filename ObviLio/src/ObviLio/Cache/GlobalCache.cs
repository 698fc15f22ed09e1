/*
 * Keeps a process-wide registry that holds one object per type key. The Register overloads store a
 * given instance, a parameterless-constructed T, or a factory, each wrapped in Lazy so the value
 * is created on the first Resolve and reused afterwards. Resolve throws KeyNotFoundException for
 * an unregistered type, and ClearCache and ClearAllCache remove entries so later Resolve calls
 * throw until the type is registered again.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace ObviLio.Cache
{
    public class GlobalCache
    {
        private static GlobalCache instance;
        static readonly object lockerCache = new object();
        private GlobalCache()
        {
            CachedObjects = new ConcurrentDictionary<Type, Lazy<object>>();
        }

        // Concurrent: the UI thread and background tasks register and resolve at the same time.
        private ConcurrentDictionary<Type, Lazy<object>> CachedObjects { get; set; }

        private static GlobalCache Instance
        {
            get
            {
                // The lock keeps concurrent first accesses from creating two registries.
                lock (lockerCache)
                {
                    if (instance == null)
                        instance = new GlobalCache();

                    return instance;
                }
            }
        }

        public static void Register<T>(T cachedObject)
        {
            // The key is the static type argument, so Register<object>(x) cannot be resolved as
            // x's runtime type; re-registering T replaces the old entry.
            Instance.CachedObjects[typeof(T)] = new Lazy<object>(() => cachedObject);
        }

        public static void Register<T>() where T : new()
        {
            Instance.CachedObjects[typeof(T)] = new Lazy<object>(() => new T());
        }

        public static void Register<T>(Func<object> function)
        {
            // Lazy's default thread-safe mode runs the factory once, on first Resolve, and every
            // caller gets that same result.
            Instance.CachedObjects[typeof(T)] = new Lazy<object>(function);
        }

        public static T Resolve<T>()
        {
            Lazy<object> cachedObject;
            bool found = Instance.CachedObjects.TryGetValue(typeof(T), out cachedObject);

            if (found)
            {

                // The cast throws InvalidCastException if a factory registered under T produced an
                // object of another type.
                return (T)cachedObject.Value;
            }
            else
            {
                throw new KeyNotFoundException(string.Format("CachedObject not found for type '{0}'", typeof(T)));
            }
        }

        public static void ClearCache<T>()
        {
            // Matching is by full name, so same-named types from different assemblies are all
            // removed.
            List<Type> keysToRemove = Instance.CachedObjects.Keys
                                     .Where(x => x.FullName == typeof(T).FullName)
                                     .ToList();
            try
            {
                if (keysToRemove.Count > 0)
                {
                    foreach (Type key in keysToRemove)
                    {
                        Instance.CachedObjects.TryRemove(key, out _);
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CachedObject not found for type '{0}'", ex.Message));
            }
        }

        public static void ClearAllCache()
        {
            try
            {
                // Keys are copied to a list first, so entries are removed from a fixed snapshot.
                List<Type> keysToRemove = Instance.CachedObjects.Keys
                                     .ToList();

                foreach (Type key in keysToRemove)
                {
                    Instance.CachedObjects.TryRemove(key, out _);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(string.Format("CachedObject not found for type '{0}'", ex.Message));
            }
        }
    }
}
