/*
 * Wraps a Unity container so callers register instances and types and resolve them by type, by
 * name or both. Child containers come back in a new wrapper, and Dispose disposes the wrapped
 * container. Failure handling differs by method: most registrations catch and log, and the generic
 * Resolve overloads catch, log and return default(T). The non-generic Resolve, GetComponent,
 * RegisterType and the two generic RegisterInstance overloads without a Type argument let
 * exceptions through.
 */
namespace ProLink.Core
{
    using System;

    using Unity;
    using PLog;
    using Unity.Lifetime;

    /// <summary>
    /// ProLinkContainer also offers RegisterComponentInstance and overloads taking an explicit Type
    /// that this interface leaves out. Callers need the concrete type to reach them.
    /// </summary>
    public interface IProLinkContainer : IDisposable
    {
        void RegisterInstance(Type t, string name, object instance);
        void RegisterInstance(Type t, object instance);
        void RegisterInstance<TInterface>(string name, TInterface instance);
        void RegisterInstance<TInterface>(TInterface instance);
        void RemoveComponentInstance(string name, Type type);
        void RegisterInstanceWithLifetimeManager(Type t, object instance);
        void RegisterInstanceWithLifetimeManager<TInterface>(string name, TInterface instance);
        void RegisterInstanceWithLifetimeManager<TInterface>(TInterface instance);
        object GetComponent(string name, Type type);
        void RegisterTypeWithLifetimeManager(Type from, Type to);
        void RegisterTypeWithLifetimeManager(Type from);
        void RegisterType(Type from, Type to);
        object Resolve(Type t, string name);
        object Resolve(Type t);
        T Resolve<T>(string name);
        T Resolve<T>();
        IProLinkContainer CreateChildContainer();
    }

    public class ProLinkContainer : IProLinkContainer
    {
        /// <summary>
        /// PLog's LogManager returns its one shared Logger whatever type is passed, so this writes
        /// through the same NLog setup as the rest of the logging.
        /// </summary>
        private static readonly ILog Log = PLog.LogManager.GetLogger(typeof(ProLinkContainer));

        private IUnityContainer _Container = new UnityContainer();

        public ProLinkContainer(IUnityContainer container)
        {
            this._Container = container;
        }



        /// <summary>
        /// Makes the same container call as RegisterInstance(Type, string, object), with the name
        /// first.
        /// </summary>
        public void RegisterComponentInstance(string name, Type type, object objInstance)
        {
            try
            {
                this._Container.RegisterInstance(type, name, objInstance);
            }
            catch (Exception exc)
            {
                // Failures are only logged at Debug, which the Logger sends to the console but not
                // to plog.txt. A failed registration therefore leaves no entry in the log file,
                // and the caller carries on.
                Log.Debug("Error while adding component ", exc);
            }
        }


        public object GetComponent(string name, Type type)
        {
            // No catch here, so a failed named lookup throws, whereas Resolve<T>(string) would
            // return default(T).
            return  this._Container.Resolve(type, name);
        }


        public void RemoveComponentInstance(string name, Type type)
        {
        }

        public void RegisterInstance(Type type, string name, object instance)
        {
            try
            {
                this._Container.RegisterInstance(type, name, instance);
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        public void RegisterInstance(Type type, object instance)
        {
            try
            {
                // Registers without a name, so Resolve(type) returns this instance.
                this._Container.RegisterInstance(type, instance);
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        public void RegisterInstance<TInterface>(Type type, TInterface instance)
        {
            try
            {
                this._Container.RegisterInstance(type, instance);
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        public void RegisterInstance<TInterface>(string name, Type type, TInterface instance)
        {
            try
            {
                this._Container.RegisterInstance(type, name, instance);
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }


        }

        public void RegisterInstance<TInterface>(string name, TInterface instance)
        {
            // Keyed by the static type TInterface, not the instance's runtime type. There is no
            // try/catch, so container errors reach the caller.
            this._Container.RegisterInstance(typeof(TInterface), name, instance);
        }

        public void RegisterInstance<TInterface>(TInterface instance)
        {
            // An unnamed registration under TInterface, also without a catch. For example,
            // RegisterInstance<ISettings>(s) makes Resolve<ISettings>() return s.
            this._Container.RegisterInstance<TInterface>(instance);
        }



        public void RegisterInstanceWithLifetimeManager(Type t, object instance)
        {
            try
            {
                // No lifetime manager is passed, so this is the same container call as
                // RegisterInstance(Type, object).
                this._Container.RegisterInstance(t, instance);
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        public void RegisterInstanceWithLifetimeManager<TInterface>(Type t, TInterface instance)
        {
            try
            {
                this._Container.RegisterInstance(t, instance);
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        //ContainerControlledLifetimeManager
        public void RegisterInstanceWithLifetimeManager<TInterface>(string name, TInterface instance)
        {
            try
            {
                // ContainerControlledLifetimeManager makes the container own the instance. Every
                // resolve of TInterface with this name returns it, and disposing the container
                // disposes it if it is IDisposable.
                this._Container.RegisterInstance(name, instance, new ContainerControlledLifetimeManager());
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }
        public void RegisterInstanceWithLifetimeManager<TInterface>(TInterface instance)
        {
            try
            {
                this._Container.RegisterInstance<TInterface>(instance, new ContainerControlledLifetimeManager());
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        public void RegisterTypeWithLifetimeManager(Type from, Type to)
        {
            try
            {
                // The first resolve of 'from' builds one 'to', and later resolves on this
                // container return that same object.
                this._Container.RegisterType(from, to, new ContainerControlledLifetimeManager());
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }
        public void RegisterTypeWithLifetimeManager(Type type)
        {
            try
            {
                this._Container.RegisterType(type, new ContainerControlledLifetimeManager());
            }
            catch (Exception exc)
            {
                Log.Debug("Error while adding component ", exc);
            }
        }

        public void RegisterType(Type from, Type to)
        {
            // Default lifetime and no catch: each resolve of 'from' builds a new 'to', and
            // registration errors propagate.
            this._Container.RegisterType(from, to);
        }

        public object Resolve(Type t, string name)
        {
            return this._Container.Resolve(t, name);
        }

        public object Resolve(Type t)
        {
            return this._Container.Resolve(t);

        }



        public T Resolve<T>(string name)
        {
            try
            {
                // Any resolution failure is logged at Info and turned into default(T), which is
                // null for reference types and zero or false for value types. Callers must check
                // the result.
                return (T)this._Container.Resolve<T>(name);
            }
            catch (Exception exc)
            {
                Log.Info("Exception:" , exc);
            }
            return default(T);
        }

        public T Resolve<T>()
        {
            try
            {
                return (T)this._Container.Resolve<T>();
            }
            catch (Exception exc)
            {
                Log.Info("Exception:" , exc);
            }
            return default(T);
        }


        public void Dispose()
        {
            this._Container.Dispose();
        }

        //IProLinkContainer
        public IProLinkContainer CreateChildContainer()
        {
            // Unity child containers resolve through their parent's registrations, while
            // registrations made in the child stay invisible to the parent.
            IUnityContainer unityContainer = this._Container.CreateChildContainer();
            return new ProLinkContainer(unityContainer);
        }
    }
}
