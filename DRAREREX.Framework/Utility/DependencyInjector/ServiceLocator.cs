using System;
using System.Collections.Generic;
using System.Linq;

namespace DRAREREX.Framework.Utility.DependencyInjector
{
    /// <summary>One instance per type, shared across a program.</summary>
    public static class ServiceLocator
    {
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static void RegisterInstance<T>(T instance)
        {
            lock (_instances)
                _instances[typeof(T)] = instance;
        }

        public static T GetInstance<T>()
        {
            lock (_instances)
                return (T)_instances[typeof(T)];
        }

        /// <summary>The instance registered for T, or T's default when none is.</summary>
        public static T GetInstanceOrDefault<T>()
        {
            object instance;
            lock (_instances)
                return _instances.TryGetValue(typeof(T), out instance) ? (T)instance : default(T);
        }

        /// <summary>Removes the instance under whatever type it was registered.</summary>
        public static void UnregisterInstance<T>(T instance)
        {
            lock (_instances)
                foreach (var type in _instances.Where(o => ReferenceEquals(o.Value, instance)).Select(o => o.Key).ToList())
                    _instances.Remove(type);
        }

        /// <summary>Removes the instance and disposes it.</summary>
        public static void UnregisterAndDispose<T>(T instance) where T : IDisposable
        {
            UnregisterInstance(instance);
            if (instance != null)
                instance.Dispose();
        }
    }
}
