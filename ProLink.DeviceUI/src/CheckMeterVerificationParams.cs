/*
 * Reports whether eight fixed meter verification parameters in the widget are all zero. Execute
 * always runs the check and always returns true. The check counts each parameter that is zero and
 * writes the result to the widget item "SMVMeterParamsZero", so later pages can read the outcome.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using ProLink.Controls;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that checks whether all meter verification parameters are zero.
    /// </summary>
    public class CheckMeterVerificationParams : WriteHotItemsOperation, IOperation
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the CheckMeterVerificationParams class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">Device data configuration</param>
        public CheckMeterVerificationParams(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region IOperation Methods
        /// <summary>
        /// Executes the Checks
        /// </summary>
        /// <returns>True</returns>
        public override bool Execute()
        {
            CheckMeterVerificationParamsZero();
            return true;
        }

        /// <summary>
        /// Function is to Check Params
        /// </summary>
        public void CheckMeterVerificationParamsZero()
        {
            // These names must match the widget's item names exactly; a name that is not found
            // counts as not zero.
            string[] mvParams = {"ToneLevelDeivicevalue",
                                    "RampDeviceValue", "BLTempCoeffDeviceValue", "DriveSPFCFDeviceValue", "PuckPFCFDeviceValue", 
                                    "dFToneSpacingDeviceValue", "FreqDriftLimitDeviceValue", "MaxSensorCurrentDeviceValue"
            };
            bool verifyResult = false;
            int iValue = 0;
            foreach (string paramX in mvParams)
            {
                DataItem ditem = _DeviceWidget.GetItem(paramX);
                // A missing item or a null value is skipped without counting, which makes the
                // overall result false.
                if (ditem != null)
                {
                    if (ditem.Value != null)
                    {
                        // The comparison is numeric, so 0, 0.0 and "0" all count as zero; a value
                        // that cannot convert to decimal throws.
                        if (Convert.ToDecimal(ditem.Value) == 0)
                        { 
                            iValue++;
                        }
                    }
                }
            }

           // Example: seven of the eight parameters are zero, so iValue is 7, which is not 8, and
           // false is written.
           verifyResult = (mvParams.Length == iValue);
           _DeviceWidget.SetValue("SMVMeterParamsZero", verifyResult);
        }
        #endregion
    }
}
