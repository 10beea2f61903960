// Stand-in for the CompactContainer library, written for this program: components registered by key,
// created with constructor injection (a parameter is filled by the component whose key is the parameter's
// name, else by one whose service type fits the parameter's type).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace InversionOfControl
{
    public class ComponentInfo
    {
        public ComponentInfo(string key, Type serviceType, Type classType, object instance)
        {
            Key = key;
            ServiceType = serviceType;
            Classtype = classType;
            Instance = instance;
        }

        public string Key { get; private set; }
        public Type ServiceType { get; private set; }
        public Type Classtype { get; private set; }
        public object Instance { get; set; }
    }

    public class ComponentList : List<ComponentInfo>
    {
        public List<ComponentInfo> GetAllImplementorsFor(Type serviceType)
        {
            return this.Where(info => serviceType.IsAssignableFrom(info.Classtype)).ToList();
        }
    }

    public class CompactContainer
    {
        private readonly ComponentList _Components = new ComponentList();

        public ComponentList Components
        {
            get { return _Components; }
        }

        public void AddComponent(string key, Type classType)
        {
            AddComponent(key, classType, classType);
        }

        public void AddComponent(string key, Type serviceType, Type classType)
        {
            if (HasComponent(key))
                throw new ArgumentException("A component is already registered under " + key);
            _Components.Add(new ComponentInfo(key, serviceType, classType, null));
        }

        public void AddComponentInstance(string key, object instance)
        {
            AddComponentInstance(key, instance.GetType(), instance);
        }

        public void AddComponentInstance(string key, Type serviceType, object instance)
        {
            if (HasComponent(key))
                throw new ArgumentException("A component is already registered under " + key);
            _Components.Add(new ComponentInfo(key, serviceType, instance.GetType(), instance));
        }

        public bool HasComponent(string key)
        {
            return _Components.Any(info => info.Key == key);
        }

        public void RemoveComponent(string key, Type serviceType)
        {
            _Components.RemoveAll(info => info.Key == key && serviceType.IsAssignableFrom(info.Classtype));
        }

        public T Resolve<T>()
        {
            return (T)Resolve(typeof(T));
        }

        public T Resolve<T>(string key)
        {
            return (T)Resolve(key, typeof(T));
        }

        public object Resolve(Type serviceType)
        {
            ComponentInfo info = _Components.FirstOrDefault(c => c.ServiceType == serviceType)
                ?? _Components.FirstOrDefault(c => c.Instance == null && serviceType.IsAssignableFrom(c.Classtype))
                ?? _Components.FirstOrDefault(c => serviceType.IsAssignableFrom(c.Classtype));
            if (info == null)
                throw new InvalidOperationException("No component for " + serviceType);
            return GetInstance(info, new List<ComponentInfo>());
        }

        public object Resolve(string key, Type serviceType)
        {
            ComponentInfo info = _Components.FirstOrDefault(c => c.Key == key);
            if (info == null)
                throw new InvalidOperationException("No component under " + key);
            return GetInstance(info, new List<ComponentInfo>());
        }

        /// <summary>
        /// A registered type is created once, on first resolve, with the constructor whose
        /// parameters can all be filled, taking the one with most parameters.
        /// </summary>
        private object GetInstance(ComponentInfo info, List<ComponentInfo> resolving)
        {
            if (info.Instance != null)
                return info.Instance;
            if (resolving.Contains(info))
                throw new InvalidOperationException("Circular dependency on " + info.Key);
            resolving.Add(info);
            foreach (ConstructorInfo constructor in info.Classtype.GetConstructors().OrderByDescending(c => c.GetParameters().Length))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                ComponentInfo[] arguments = parameters.Select(p => FindFor(p, info)).ToArray();
                if (arguments.Any(a => a == null))
                    continue;
                object[] values = arguments.Select(a => GetInstance(a, resolving)).ToArray();
                info.Instance = constructor.Invoke(values);
                resolving.Remove(info);
                return info.Instance;
            }
            resolving.Remove(info);
            throw new InvalidOperationException("No constructor of " + info.Classtype + " can be satisfied");
        }

        private ComponentInfo FindFor(ParameterInfo parameter, ComponentInfo owner)
        {
            Type type = parameter.ParameterType;
            ComponentInfo byName = _Components.FirstOrDefault(c => c != owner && c.Key == parameter.Name && type.IsAssignableFrom(c.Classtype));
            return byName ?? _Components.FirstOrDefault(c => c != owner && type.IsAssignableFrom(c.Classtype));
        }
    }
}
