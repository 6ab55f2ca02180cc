/*
 * Process-wide registry keyed by the type argument, not the runtime type: Register replaces any
 * earlier entry, and Resolve throws KeyNotFoundException when none exists.
 */
using System;
using System.Collections.Generic;

namespace Utilities
{
    public static class DependencyManager
    {
        private static readonly Dictionary<Type, object> _instances = new Dictionary<Type, object>();

        public static void Register<T>(T instance)
        {
            _instances[typeof(T)] = instance;
        }

        public static T Resolve<T>() => (T)_instances[typeof(T)];
    }
}
