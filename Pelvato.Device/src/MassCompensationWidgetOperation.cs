/*
 * Writes the Mass Compensation widget's pending (hot) items to the transmitter, checking the
 * desired compensation choice against the temperature mode read through Device and, on HART
 * devices, against the pressure compensation license. Execute returns false after any rejected
 * write, after a disallowed compensation choice, or when DeathByStupidity returns false, and true
 * otherwise, including when nothing is hot. A disallowed choice is removed from the hot items so
 * the other changed values are still written, and then the DesiredCompensation item is marked Bad
 * and a rejection message is shown. Each failure message combines localized resource text with the
 * current time.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Pelvato.Device
{
    /// <summary>
    /// This scenario configures the procdess Fluid, stale data detection, Temperature sensor failure mode for Mass Compensation widget which is used in liquid configuration Wizard.
    /// This scenario is invoked during the execution of Mass Compensation Widget. 
    /// This class handled the write for MV148,MV506 and MV017 parameters in HART widget,
    /// and MV65 in legacy widget
    /// </summary>
    internal class MassCompensationWidgetOperation : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MassCompensationWidgetOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device data configuration.</param>
        public MassCompensationWidgetOperation(IDeviceWidget DeviceDataConfiguration)
        : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Executes this scenario.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
          
            // Hot items are the widget values the user has changed; with none there is nothing to
            // send, so the operation counts as successful without touching the device.
            ItemValueCollection ItemValueCollection = (ProLink.Core.ItemValueCollection)_DeviceWidget.GetHotItems();
            if (ItemValueCollection.Count == 0)
            {
                return true;
            }

            ItemValueCollection itemValueCollection = new ItemValueCollection();
            // The temperature mode is read through Device rather than taken from this widget's
            // items; only the With_RTD and Without_RTD values lead into the mode-specific blocks
            // below.
            int transmittermode = Device.ReadValue<int>("TemperatureMode");
            DataItem desiredCompensation = _DeviceWidget.GetItem("DesiredCompensation");
            // Convert.ToByte turns a null value into 0; this byte is what every
            // DesiredCompensation comparison below uses.
            byte desiredCompensationValue = Convert.ToByte(desiredCompensation.Value);
            bool isFailed = false;
            // A false result from DeathByStupidity stops the save before anything is written.
            if (!DeathByStupidity()) return false;
            // With an RTD every desired compensation choice is accepted and all hot items are
            // written unchanged; the HART license check further down still runs afterwards.
            if (transmittermode == (int)TemperatureMode.With_RTD)
            {
                if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems(ItemValueCollection)))
                {
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                        + "\n\n"
                        + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK,
                    System.Windows.MessageBoxImage.Error);
                    return false;
                }
            }
            // Without an RTD the choice only matters when at least one of the four
            // compensation-related items is hot; otherwise this block writes nothing and execution
            // falls through.
            if (transmittermode == (int)TemperatureMode.Without_RTD)
            {
                if (ItemValueCollection.Contains("ProcessFluidmv")
                           || ItemValueCollection.Contains("StaleDataDetection")
                              || ItemValueCollection.Contains("TemperatureSensorFailureMode")
                               || ItemValueCollection.Contains("DesiredCompensation"))
                {
                    // None is not accepted without an RTD: the choice is removed from the hot
                    // items so the other changed values still reach the device, and isFailed
                    // triggers the rejection after that write.
                    if (desiredCompensationValue == (int)DesiredCompensation.None)
                    {
                        isFailed = true;
                        ItemValueCollection.Remove("DesiredCompensation");
                        if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems(ItemValueCollection)))
                        {
                            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                                    + "\n\n"
                                    + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                    MessageBoxButtons.OK,
                                    System.Windows.MessageBoxImage.Error);
                            return false;
                        }
                    }
                    // Stubby density, liquid RTD and chosen lookup density are accepted here, so
                    // the whole hot set, DesiredCompensation included, is written.
                    if (desiredCompensationValue == (int)DesiredCompensation.StandardStubbyDensity ||
                      desiredCompensationValue == (int)DesiredCompensation.LiquidRtd || desiredCompensationValue == (int)DesiredCompensation.ChosenLookupDensity)
                    {
                        if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems(ItemValueCollection)))
                        {

                            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                                    + "\n\n"
                                    + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                    MessageBoxButtons.OK,
                                    System.Windows.MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
                // Reached only after the None case wrote the remaining items; the
                // DesiredCompensation item's status is set to Bad and false is returned even
                // though those other items were written.
                if (isFailed)
                {
                    desiredCompensation.Status = IOStatus.Bad;
                    StatusCode storedDisableStaleDataDetectionCode = StatusCode.Bad;
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                       + " \n " + DateTime.Now.ToString(),
                   _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                   MessageBoxButtons.OK,
                   System.Windows.MessageBoxImage.Error);
                   return false;
                }
            }
            // HART devices without the pressure compensation license cannot take the two
            // density-based choices; this runs after the mode blocks, so in either mode the hot
            // items, DesiredCompensation included, may already have been written once above.
            if (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("IsPressureCompensationLicensed"))
            {
               
                if (ItemValueCollection.Contains("ProcessFluidmv")
                            || ItemValueCollection.Contains("StaleDataDetection")
                               || ItemValueCollection.Contains("TemperatureSensorFailureMode")
                                || ItemValueCollection.Contains("DesiredCompensation"))
                {

                    // Example: a value equal to ChosenLookupDensity removes DesiredCompensation
                    // from the hot set, writes the rest again, then reaches the isFailed block and
                    // returns false.
                    if (desiredCompensationValue == (int)DesiredCompensation.StandardStubbyDensity ||
                      desiredCompensationValue == (int)DesiredCompensation.ChosenLookupDensity)
                    {
                        isFailed = true;
                        ItemValueCollection.Remove("DesiredCompensation");
                        if (!StatusCode.IsGood(_DeviceWidget.WriteHotItems(ItemValueCollection)))
                        {
                            ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                                    + "\n\n"
                                    + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                MessageBoxButtons.OK,
                                System.Windows.MessageBoxImage.Error);
                            return false;
                        }
                    }
                }
                // Same outcome as the earlier rejection: status Bad, a message without the
                // write-protection detail, and false.
                if (isFailed)
                {
                    desiredCompensation.Status = IOStatus.Bad;
                    StatusCode storedDisableStaleDataDetectionCode = StatusCode.Bad;
                    ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                       + " \n " + DateTime.Now.ToString(),
                   _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                   MessageBoxButtons.OK,
                   System.Windows.MessageBoxImage.Error);
                    return false;
                }
            }
            // True also covers a temperature mode that is neither With_RTD nor Without_RTD when
            // the HART check does not apply; in that case nothing is written.
            return true;
        }
    }
}
