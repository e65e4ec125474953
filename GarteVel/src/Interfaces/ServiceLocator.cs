using System;
using System.Collections.Generic;

namespace GarteVel.Interfaces
{
    /// <summary>
    /// Holds the platform's implementations of the interfaces; one instance per registration,
    /// created when it is registered.
    /// </summary>
    public class ServiceLocator
    {
        readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        public static ServiceLocator Instance { get; } = new ServiceLocator();

        public void Register<TInterface, TImpl>() where TImpl : TInterface, new()
        {
            lock (services)
                services[typeof(TInterface)] = new TImpl();
        }

        /// <summary>
        /// Returns the registered instance, or default when nothing is registered for T.
        /// </summary>
        public T Get<T>()
        {
            lock (services)
                return services.TryGetValue(typeof(T), out var service) ? (T)service : default(T);
        }
    }
}
