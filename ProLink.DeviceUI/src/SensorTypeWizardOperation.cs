/*
 * Reads SensorTypeCode from the device, converts a non-null result to an integer, and returns
 * true. A read that is not good or a null value is skipped without logging. Any exception in
 * reading or converting is logged. None of these cases changes the result.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation used to launch the displayed usecase.
    /// </summary>
    internal class SensorTypeWizardOperation : OperationBase
    {
        #region "Field"
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion
        #region "Constructor"
        public SensorTypeWizardOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion
        #region "Operation Implements"
        public override bool Execute()
        {
            try
            {
                object result;

                if (StatusCode.IsGood(Device.Read("SensorTypeCode", out result)) && result != null)

                { Convert.ToInt32(result); }



            }
            catch (Exception ex)
            {
                // Exceptions such as a non-numeric value failing conversion end up here and are
                // logged with the exception attached.
                log.Error("Exception Captured", ex);
            }
            return true;
        }

        #endregion

    }
}
