using System;
using System.Collections.Generic;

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
    }
}
