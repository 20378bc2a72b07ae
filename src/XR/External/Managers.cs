using System;
using System.Collections.Generic;

namespace XR.External
{
    /// <summary>
    /// The application's services, one of each type, made on first use.
    /// </summary>
    public static class Managers
    {
        private static readonly Dictionary<Type, object> _managers = new Dictionary<Type, object>();

        public static T Get<T>() where T : new()
        {
            lock (_managers)
            {
                if (!_managers.TryGetValue(typeof(T), out object manager))
                {
                    manager = new T();
                    _managers[typeof(T)] = manager;
                }
                return (T)manager;
            }
        }
    }
}
