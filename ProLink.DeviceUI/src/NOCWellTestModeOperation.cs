/*
 * Applies the widget's pending "EnableTestMode" choice to the device for certain device types, and
 * asks for confirmation first on some of them. Enabling writes 1 to "EnableWellTestMode".
 * Disabling writes 0 there in simulation or offline mode, and otherwise writes 1 to
 * "EnableContinuousRunMode". Execute returns false when the widget is missing or not dirty, the
 * user cancels, the item is missing or an exception occurs; otherwise it returns true, even when
 * nothing was written.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Contains the operations to be performed for Soft NOC for Well Test Mode Operation click
    /// </summary>
    public class NOCWellTestModeOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public NOCWellTestModeOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Executes the Operation
        /// If EnableTestMode dataItem is hot, Writes based on the value of EnableTestMode
        /// </summary>
        /// <returns>Operation is successful or not</returns>
        public override bool Execute()
        {
            try
            {
                // A widget with no unsaved changes is treated as a failure, not as a no-op.
                if (null == _DeviceWidget || !_DeviceWidget.IsDirty)
                {
                    log.Error("NOCWellTestModeOperation :: Execute() : _DeviceWidget or _DeviceWidget.IsDirty is false.");
                    return false;
                }
                // Qualifying devices are type 65 with software revision above 71, and types 70 and
                // 72. For example, type 65 at revision 71 falls through and returns true without
                // writing anything.
                if ((65 == Device.Identity.DeviceTypeCode && Device.Identity.SoftwareRevision > 71) || 70 == Device.Identity.DeviceTypeCode || 72 == Device.Identity.DeviceTypeCode)
                {
                    #region DeathByStuipdity check for NOC Device
                    if (70 == Device.Identity.DeviceTypeCode || 72 == Device.Identity.DeviceTypeCode)
                    {
                        // Types 70 and 72 get the OK/Cancel prompt from DeathByStupidity, and
                        // Cancel returns false before the item is read.
                        if (!DeathByStupidity())
                        {
                            return false;
                        }
                    }
                    #endregion
                    var testMode = _DeviceWidget.GetItem("EnableTestMode");
                    if (null == testMode || null == testMode.Value)
                    {
                        log.Error("NOCWellTestModeOperation :: Execute() : EnableTestMode or EnableTestMode.Value is Null.");
                        return false;
                    }
                    var status = StatusCode.Bad; ;
                    // If the item is not hot, nothing is written and the result is still true.
                    if (testMode.IsHot)
                    {
                        // Convert.ToBoolean accepts a bool or a string such as "True"; a string
                        // like "yes" throws FormatException, which the catch turns into false.
                        if (Convert.ToBoolean(testMode.Value))
                        {
                            // None of these write statuses are checked, so a true result only
                            // means no exception occurred.
                            Device.Write("EnableWellTestMode", 1);
                        }
                        else
                        {
                            if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                            {
                                Device.Write("EnableWellTestMode", 0);
                            }
                            else
                            {
                                Device.Write("EnableContinuousRunMode", 1);
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Exceptions are logged and the method reports failure.
                log.Error("Exception Captured", exception);
                return false;
            }
            return true;
        }

    }
}
