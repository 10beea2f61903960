/*
 * Keeps one process-wide container of named component instances, shared by every caller through
 * static methods. Registering a name already present is skipped, so the first instance stays.
 * GetComponent returns null for an unknown name so callers can create and register one. GetAll
 * gathers the registered instances for a type. Errors while adding or removing are logged at debug
 * level and not rethrown.
 */
using System;
using System.Collections.Generic;
using NLog;
using InversionOfControl;

namespace ProLink.Core
{
    public static class ObjectRegistry
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        private static CompactContainer _Container = new CompactContainer();

        public static void RegisterComponentInstance(string name, Type type, object objInstance)
        {
            try
            {
                // A duplicate name is ignored without any signal, so the instance passed in may
                // not be the one stored.
                if (!_Container.HasComponent(name))
                {
                    _Container.AddComponentInstance(name, type, objInstance);
                }
            }
            catch (Exception ex)
            {
                log.Debug("Error while adding component ", ex);
            }
        }

        public static List<T> GetAll<T>()
        {
            List<ComponentInfo> infoList = _Container.Components.GetAllImplementorsFor(typeof(T));
            List<T> list = new List<T>();
            foreach (ComponentInfo info in infoList)
            {
                list.Add((T) info.Instance);
            }
            return list;
        }

        /// <summary>
        /// Null when nothing is registered under the name, so callers create and register it.
        /// </summary>
        public static object GetComponent(string name, Type type)
        {
            // Resolve is only reached once the name is known to exist.
            return _Container.HasComponent(name) ? _Container.Resolve(name, type) : null;
        }

        public static void RemoveComponentInstance(string name, Type type)
        {
            try
            {
                _Container.RemoveComponent(name, type);
            }
            catch (Exception ex)
            {
                log.Debug("Error while removing component ", ex);
            }

        }
    }
}
