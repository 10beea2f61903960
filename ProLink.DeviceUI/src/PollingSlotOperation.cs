/*
 * Warns before the external pressure, temperature and mass-flow polling slots are given the same
 * index. Execute returns true at once when none of the four slot items, volume flow included, is
 * hot. Otherwise it compares the pairs pressure/temperature, pressure/mass flow and
 * temperature/mass flow, in that order. The first pair that collides shows a Yes/No warning, and
 * the answer is the result. A pair whose check throws is logged and skipped; with no collision
 * Execute returns true.
 */
using System.Windows;
using ProLink.Core;
using NLog;
using ProLink.MessageBox;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class PollingSlotOperation : OperationBase
    {
        /// <summary>
        /// Receives errors from the three pair checks. Each check is caught separately so one
        /// failed conversion does not stop the others.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="PollingSlotOperation"/> class.
        /// </summary>
        public PollingSlotOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        #endregion


        #region Methods
        /// <summary>
        /// Execute the device operation.
        /// </summary>
        public override bool Execute()
        {

            var PressurePollingSlot = _DeviceWidget.GetItem("PressurePollingSlot");
            var TempPollingSlot = _DeviceWidget.GetItem("TemperaturePollingSlot");
            var MassFlowPollingSlot = _DeviceWidget.GetItem("MassFlowPollingSlot");
            // The volume-flow slot only affects the early return below; no pair compares it.
            var VolumeFlowPollingSlot = _DeviceWidget.GetItem("VolumeFlowPollingSlot");
            // When none of the four items is hot, the operation returns true
            // early.
            if (!PressurePollingSlot.IsHot && !TempPollingSlot.IsHot && !MassFlowPollingSlot.IsHot && !VolumeFlowPollingSlot.IsHot)
            {
                return true;
            }

            try
            {
                // A pair collides when both device values are present, at least one of them is not
                // -1, the pending values are equal as strings, and a pending value is not -1.
                // Example: pressure 2 and temperature 2 prompt; both -1 do not.
                if (PressurePollingSlot.DeviceValue != null && TempPollingSlot.DeviceValue != null)
                    if (Convert.ToInt16(PressurePollingSlot.DeviceValue) != -1 || Convert.ToInt16(TempPollingSlot.DeviceValue) != -1)
                        if (PressurePollingSlot.Value.ToString() == TempPollingSlot.Value.ToString())
                            if (Convert.ToInt16(PressurePollingSlot.Value) != -1 || Convert.ToInt16(TempPollingSlot.Value) != -1)
                            {
                                // Either answer ends Execute, so later pairs are not checked.
                                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                         _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk)
                                            == MessageBoxResults.Yes)
                                {
                                    return true;
                                }
                                else
                                    return false;
                            }
            }
            catch (Exception ex)
            {
                // A null or conversion error lands here; it is logged and the next pair is still
                // checked.
                log.Error("ExternalCompensationConfigurationOperation.cs :: PollingSlotOperation : Execute() " + ex);
            }

            try
            {


                // Same test for pressure and mass flow. The pending values already compare equal
                // as strings, so the && in the last condition acts like the || in the first pair.
                if (PressurePollingSlot.DeviceValue != null && MassFlowPollingSlot.DeviceValue != null)
                    if (Convert.ToInt16(PressurePollingSlot.DeviceValue) != -1 || Convert.ToInt16(MassFlowPollingSlot.DeviceValue) != -1)
                        if (PressurePollingSlot.Value.ToString() == MassFlowPollingSlot.Value.ToString())
                            if (Convert.ToInt16(PressurePollingSlot.Value) != -1 && Convert.ToInt16(MassFlowPollingSlot.Value) != -1)
                            {
                                // Yes accepts the shared index and No rejects it, as in the first
                                // pair.
                                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                         _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk)
                                            == MessageBoxResults.Yes)
                                {
                                    return true;
                                }
                                else
                                    return false;
                            }
            }
            catch (Exception ex)
            {
                // Logged and passed over, as above.
                log.Error("ExternalCompensationConfigurationOperation.cs :: PollingSlotOperation : Execute() " + ex);
            }

            try
            {

                // Last pair: temperature and mass flow.
                if (TempPollingSlot.DeviceValue != null && MassFlowPollingSlot.DeviceValue != null)
                    if (Convert.ToInt16(TempPollingSlot.DeviceValue) != -1 || Convert.ToInt16(MassFlowPollingSlot.DeviceValue) != -1)
                        if (TempPollingSlot.Value.ToString() == MassFlowPollingSlot.Value.ToString())
                            if (Convert.ToInt16(TempPollingSlot.Value) != -1 && Convert.ToInt16(MassFlowPollingSlot.Value) != -1)
                            {
                                if (ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString("ExternalCompensationWarningMessage"),
                                          _DeviceWidget.Context.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Asterisk)
                                             == MessageBoxResults.Yes)
                                {
                                    return true;
                                }
                                else
                                    return false;
                            }
            }
            catch (Exception ex)
            {
                // Logged; Execute then returns true.
                log.Error("ExternalCompensationConfigurationOperation.cs :: PollingSlotOperation : Execute() " + ex);
            }
            // No pair collided, or every pair that was checked threw.
            return true;
        }
        #endregion



    }
}
