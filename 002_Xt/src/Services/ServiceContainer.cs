using System;
using System.Collections.Generic;

namespace Xt.Services
{
    /// <summary>
    /// Provides a container for services.
    /// </summary>
    public class ServiceContainer
    {
        private readonly Dictionary<Type, object> _serviceMap = new Dictionary<Type, object>();
        private readonly object _serviceMapLock = new object();
        
        /// <summary>
        /// Adds the service to the container.
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <param name="implementation">The service.</param>
        public void AddService<TService>(TService implementation) where TService : class
        {
            lock (_serviceMapLock)
            {
                // The indexer replaces an earlier registration for the same type instead of
                // throwing. The key is TService, not the implementation's runtime type.
                _serviceMap[typeof(TService)] = implementation;
            }
        }

        /// <summary>
        /// Gets a service from the container.
        /// </summary>
        /// <typeparam name="TService"></typeparam>
        /// <returns></returns>
        public TService GetService<TService>() where TService : class
        {
            object service;
            lock (_serviceMapLock)
            {
                // A missing service leaves service null, so callers get null rather than an
                // exception.
                _serviceMap.TryGetValue(typeof(TService), out service);
            }
            return service as TService;
        }

        /// <summary>
        /// Private so that Instance is the only container.
        /// </summary>
        private ServiceContainer()
        {
        }

        /// <summary>
        /// Gets the single instance of this class.
        /// </summary>
        public static readonly ServiceContainer Instance = new ServiceContainer();
    }
}
