// Stand-in for the Ninject library, written for this program: modules bind a service to a type or to a
// constant, and a kernel builds the bound type through its [Inject] constructor (else its public
// constructor with the most parameters), filling each parameter from the bindings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Ninject.Modules;

namespace Ninject
{
    /// <summary>Marks the constructor the kernel uses.</summary>
    [AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Method)]
    public class InjectAttribute : Attribute
    {
    }

    /// <summary>What a binding hands out: an instance of a type, or one constant.</summary>
    public interface IBindingToSyntax<T>
    {
        void To(Type implementation);
        void To<TImplementation>() where TImplementation : T;
        void ToConstant(T value);
    }

    public class StandardKernel
    {
        private readonly Dictionary<Type, Binding> _Bindings = new Dictionary<Type, Binding>();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules)
            {
                module.OnLoad(this);
            }
        }

        internal void AddBinding(Type service, Binding binding)
        {
            // A second Bind of the same service replaces the first here, whereas Ninject keeps
            // both bindings, and Get then throws an ActivationException because more than one
            // binding matches.
            _Bindings[service] = binding;
        }

        public T Get<T>()
        {
            return (T)Get(typeof(T));
        }

        public object Get(Type service)
        {
            if (_Bindings.TryGetValue(service, out var binding))
            {
                return binding.HasConstant ? binding.Constant : Create(binding.Implementation);
            }
            if (!service.IsAbstract && !service.IsInterface)
            {
                return Create(service);
            }
            throw new ActivationException("No binding for " + service.FullName);
        }

        private bool CanResolve(Type service)
        {
            return _Bindings.ContainsKey(service) || (!service.IsAbstract && !service.IsInterface && service != typeof(string) && !service.IsPrimitive);
        }

        private object Create(Type type)
        {
            if (type == null)
            {
                throw new ActivationException("The bound type is null");
            }
            var constructors = type.GetConstructors();
            // [Inject] is honoured only on constructors; unlike Ninject, this kernel does not fill
            // properties or methods marked with it.
            var constructor = constructors.FirstOrDefault(c => c.GetCustomAttribute<InjectAttribute>() != null)
                ?? constructors.Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType)))
                               .OrderByDescending(c => c.GetParameters().Length).FirstOrDefault();
            if (constructor == null)
            {
                throw new ActivationException("No usable constructor on " + type.FullName);
            }
            var arguments = constructor.GetParameters().Select(p => Get(p.ParameterType)).ToArray();
            try
            {
                return constructor.Invoke(arguments);
            }
            catch (TargetInvocationException e)
            {
                throw new ActivationException("Activating " + type.FullName + " failed", e.InnerException);
            }
        }
    }

    public class ActivationException : Exception
    {
        public ActivationException(string message) : base(message) { }
        public ActivationException(string message, Exception inner) : base(message, inner) { }
    }

    internal class Binding
    {
        public Type Implementation;
        public object Constant;
        public bool HasConstant;
    }

    internal class BindingBuilder<T> : IBindingToSyntax<T>
    {
        private readonly Binding _Binding;

        public BindingBuilder(Binding binding)
        {
            _Binding = binding;
        }

        public void To(Type implementation)
        {
            _Binding.Implementation = implementation;
        }

        public void To<TImplementation>() where TImplementation : T
        {
            _Binding.Implementation = typeof(TImplementation);
        }

        public void ToConstant(T value)
        {
            _Binding.Constant = value;
            _Binding.HasConstant = true;
        }
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule
    {
        void OnLoad(StandardKernel kernel);
    }

    /// <summary>A set of bindings; Load declares them.</summary>
    public abstract class NinjectModule : INinjectModule
    {
        private StandardKernel _Kernel;

        public abstract void Load();

        public void OnLoad(StandardKernel kernel)
        {
            _Kernel = kernel;
            Load();
        }

        protected IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding();
            _Kernel.AddBinding(typeof(T), binding);
            return new BindingBuilder<T>(binding);
        }
    }
}
