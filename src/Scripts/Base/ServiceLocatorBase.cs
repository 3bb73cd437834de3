/*
 * Defines the per-frame service contract and a locator base that keeps each service twice: keyed
 * by the interface type it was added under, for lookup, and in a list that drives Init, Update and
 * FixedUpdate in registration order.
 */
using System;
using System.Collections.Generic;

namespace CockFighter
{
    public interface IService
    {
        void Init();
        void Update();
        void FixedUpdate();
    }

    public interface UIElement
    {
        void Init();
        void Update();
        void Show();
        void Hide();
        void Dispose();
    }

    public delegate void OnTimerHandler(object[] param);

    public abstract class ServiceLocatorBase
    {
        private readonly Dictionary<Type, object> _services = new Dictionary<Type, object>();
        private readonly List<IService> _order = new List<IService>();

        /// <summary>
        /// Reusing a type replaces the lookup entry but appends to the list again, so both the old
        /// and the new service keep getting calls; a non-null service that is not an IService
        /// throws on the cast.
        /// </summary>
        protected void AddService<T>(T service)
        {
            _services[typeof(T)] = service;
            _order.Add((IService)service);
        }

        public T GetService<T>()
        {
            object service;
            // A type that was never added gives default, which is null for an interface.
            return _services.TryGetValue(typeof(T), out service) ? (T)service : default(T);
        }

        public void InitServices()
        {
            foreach (var service in _order)
            {
                service.Init();
            }
        }

        public void Update()
        {
            foreach (var service in _order)
            {
                service.Update();
            }
        }

        public void FixedUpdate()
        {
            foreach (var service in _order)
            {
                service.FixedUpdate();
            }
        }

        public virtual void Quit()
        {
        }
    }
}
