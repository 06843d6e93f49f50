/*
 * Backs CommonServiceLocator with a table of Lazy factories keyed by type, so each registered type
 * is built once, on its first lookup, and shared after that.
 */
using System;
using System.Collections.Generic;
using CommonServiceLocator;

namespace PriraZo.Common
{
    /// <summary>
    /// Hands out one instance of each registered type, made on first use.
    /// </summary>
    public class SimpleServiceLocator : ServiceLocatorImplBase
    {
        private readonly Dictionary<Type, Lazy<object>> _instances = new Dictionary<Type, Lazy<object>>();

        public void RegisterSingleton<T>() where T : new()
        {
            // Registering the same type again replaces its entry.
            _instances[typeof(T)] = new Lazy<object>(() => new T());
        }

        protected override object DoGetInstance(Type serviceType, string key)
        {
            // The dictionary lookup throws for a type that was never registered.
            return _instances[serviceType].Value;
        }

        protected override IEnumerable<object> DoGetAllInstances(Type serviceType)
        {
            // The answer is always a sequence with one item.
            return new[] { DoGetInstance(serviceType, null) };
        }
    }
}
