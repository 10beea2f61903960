/*
 * Holds the operation definition, device widget and Unity container for a group of operations, and
 * drops those references on Dispose.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class OperationGroupBase : IDisposable
    {
        protected OperationDefinition _operationDefinition = null;
        private Unity.IUnityContainer _Container;
        private IDeviceWidget DeviceDataConfiguration { get; set; }
        /// <summary>
        /// Unity Container
        /// </summary>
        public Unity.IUnityContainer Container
        {
            get { return _Container; }
            set { _Container = value; }
        }

        /// <summary>
        /// Name
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// OperationGroupBase inherited constructor
        /// </summary>
        /// <param name="operationDefinition">OperationDefinition</param>
        /// <param name="deviceDataConfiguration">deviceDataConfiguration object of type DataUIConfiguration</param>
        public OperationGroupBase(OperationDefinition operationDefinition, IDeviceWidget deviceDataConfiguration)
        {
            DeviceDataConfiguration = deviceDataConfiguration;
            // The constructor fills only the protected _operationDefinition field. The public
            // OperationDefinition property is separate storage and stays null until something sets
            // it.
            _operationDefinition = operationDefinition;
        }
        /// <summary>
        /// OperationDefinition class
        /// </summary>
        public OperationDefinition OperationDefinition { get; set; }
        #region IDisposable Members
        /// <summary>
        /// Dispose OperationGroupBase object
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only clears references: nothing is disposed, and Name and the OperationDefinition
        /// property keep their values. Unlike OperationBase.Dispose, the definition's own Dispose
        /// is not called here.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceDataConfiguration = null;
                _operationDefinition = null;
                _Container = null;
            }
        }
        #endregion
    }
}
