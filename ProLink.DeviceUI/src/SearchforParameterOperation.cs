using System;
using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to Search for parameter
    /// </summary>
    public class SearchforParameterOperation : OperationBase
    {
        #region "Field"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion

        #region "Constructor"
        public SearchforParameterOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        #endregion

        #region "Operation Implements"
        /// <summary>
        /// Searchforparameter Action
        /// </summary>
        /// <returns>
        /// Returns true if Success
        /// False if Fail
        /// </returns>
        public override bool Execute()
        {
            try
            {
                // This marks the mass flow rate item as hot; an exception is logged but the method
                // still returns true.
                _DeviceWidget.SetHotItem("MassFlowRate");
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }

            return true;
        }
        #endregion
    }
}
