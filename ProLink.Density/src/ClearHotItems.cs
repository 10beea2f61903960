using ProLink.Controls;
using ProLink.Core;
using ProLink.DeviceUI;
using System;
using System.Windows;

namespace ProLink.Density
{
    /// <summary>
    /// Clears every highlighted item on the device widget. It always reports success.
    /// </summary>
    internal class ClearHotItems : OperationBase, IOperation, IDisposable
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of ClearHotItems class
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device Widget</param>
        public ClearHotItems(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration) 
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Execute the operation
        /// </summary>
        /// <returns> success or fail</returns>
        public override bool Execute()
        {
            base._DeviceWidget.ClearAllHotItems();
            return true;
        }
        #endregion
    }
}
