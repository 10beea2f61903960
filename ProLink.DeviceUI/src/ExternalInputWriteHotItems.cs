/*
 * Guards the write of four external-input polling slots, checked in order: pressure, temperature,
 * mass flow, volume flow. A slot counts as moved when its item exists, is hot, has a device value
 * that converts to something other than -1, and has a pending Value that differs from DeviceValue
 * under !=. The first moved slot shows the duplicate-use message, and the user's answer becomes
 * the result. No later slot is examined. With no moved slot, Execute returns true.
 */
using System.Windows;
using ProLink.Core;
using ProLink.MessageBox;
using System;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{


    /// <summary>
    /// This operation polls the write hot items and configures the device in write mode.
    /// </summary>
    public class ExternalInputWriteHotItems : OperationBase
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="ExternalInputWriteHotItems"/> class.
        /// </summary>
        public ExternalInputWriteHotItems(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Execute the device operation.
        /// </summary>
        public override bool Execute()
        {
            

            //for pressure
            var UnderLimitSlot  = _DeviceWidget.GetItem("PressurePollingSlot");
            // The null check runs first and && short-circuits, so the conversion is never reached
            // on a missing item. The -1 test looks only at the device value, so a slot that is -1
            // on the device passes without a prompt.
            if (UnderLimitSlot != null && System.Convert.ToInt16(UnderLimitSlot.DeviceValue)!= -1 && UnderLimitSlot.IsHot && UnderLimitSlot.DeviceValue != UnderLimitSlot.Value)
            {
                // Pressure and mass flow ask OK/Cancel; temperature and volume flow ask Yes/No
                // with the same text.
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                            _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Asterisk)
                                               == MessageBoxResults.OK)
                {
                    // Confirming returns at once, so a moved temperature, mass flow or volume flow
                    // slot in the same write is not checked.
                    return true;
                }
                // Cancel blocks the operation.
                return false;
            }
            //for temperature
            UnderLimitSlot = _DeviceWidget.GetItem("TemperaturePollingSlot");
            // Same test for temperature, reached only when pressure raised no prompt.
            if (UnderLimitSlot != null && System.Convert.ToInt16(UnderLimitSlot.DeviceValue) != -1 && UnderLimitSlot.IsHot && UnderLimitSlot.DeviceValue != UnderLimitSlot.Value)
            {
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                            _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk)
                                               == MessageBoxResults.Yes)
                {
                    return true;
                }
                // No blocks the operation.
                return false;
            }
            //for mass flow
            UnderLimitSlot = _DeviceWidget.GetItem("MassFlowPollingSlot");
            // Same test for mass flow, reached only when neither earlier slot prompted.
            if (UnderLimitSlot != null && System.Convert.ToInt16(UnderLimitSlot.DeviceValue) != -1 && UnderLimitSlot.IsHot && UnderLimitSlot.DeviceValue != UnderLimitSlot.Value)
            {
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                            _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Asterisk)
                                               == MessageBoxResults.OK)
                {
                    return true;
                }
                return false;
            }
            //for volume flow
            UnderLimitSlot = _DeviceWidget.GetItem("VolumeFlowPollingSlot");
            // Volume flow is the last slot checked.
            if (UnderLimitSlot != null && System.Convert.ToInt16(UnderLimitSlot.DeviceValue) != -1 && UnderLimitSlot.IsHot && UnderLimitSlot.DeviceValue != UnderLimitSlot.Value)
            {
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationMessageonDuplicate"),
                                            _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk)
                                               == MessageBoxResults.Yes)
                {
                    return true;
                }
                return false;
            }
            // No hot slot was found that moved away from a device value other than -1.
            return true;

        }
    }
}
