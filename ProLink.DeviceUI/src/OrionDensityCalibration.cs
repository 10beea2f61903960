/*
 * Holds operations bound to a device widget. Two calibration operations start a calibration by
 * writing 1 to a start item and then show a started status. A fixed status mode check and an alert
 * write act only in simulation, and neither calls the inherited hot item write.
 * AcceptRecommendedValues writes recommended pressure correction factors for flow and density. It
 * asks the user which fluid applies when the liquid and gas flow factors differ. Rejected writes
 * show an error box built from resource strings, the device's write-protection text and the
 * current time.
 */
using System;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Starts a density offset calibration; completion needs no follow-up step and is reported as
    /// successful.
    /// </summary>
    public class OrionDensityCalibration : CalibrationOperationBase
    {
        public OrionDensityCalibration(IDeviceWidget deviceDataConfiguration) :
            base(deviceDataConfiguration)
        {
        }

        protected override bool CalibrationCompleted()
        {
            return true;
        }

        /// <summary>
        /// Writes 1 to StartDensityOffsetCal. On rejection it shows the error box and returns
        /// false; otherwise it sets the CalibrationStatus control, if present, to
        /// CalibratonStarted.
        /// </summary>
        protected override bool StartCalibration()
        {
            if (!StatusCode.IsGood(Device.Write("StartDensityOffsetCal", 1)))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                               _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            // A missing control, or one of another type, is skipped without failing the start.
            IProLinkStatusControl control = this._DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;

            if (control != null)
            {
                control.SetStatus("CalibratonStarted");
            }

            return true;
        }

        public override bool Execute()
        {
            return base.Execute();
        }

    }

    /// <summary>
    /// The ApplySaclingFactor control is disabled when the operation runs and enabled again in
    /// CalibrationCompleted, so it is usable only after a completed calibration.
    /// </summary>
    public class ViscosityScalingFactorCalibration : CalibrationOperationBase
    {
        public ViscosityScalingFactorCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        { }

        protected override bool CalibrationCompleted()
        {
            IProLinkControl control = this._DeviceWidget.GetControl("ApplySaclingFactor");

            if (control != null)
            {
                control.Enabled = true;
            }

            return true;
        }

        /// <summary>
        /// Same start pattern as the density calibration, using StartViscosityScalingCalibration.
        /// </summary>
        protected override bool StartCalibration()
        {
            if (!StatusCode.IsGood(Device.Write("StartViscosityScalingCalibration", 1)))
            {
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                               _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                return false;
            }

            IProLinkStatusControl control = this._DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (control != null)
            {
                control.SetStatus("CalibratonStarted");
            }

            return true;
        }

        public override bool Execute()
        {
            IProLinkControl control = this._DeviceWidget.GetControl("ApplySaclingFactor");

            if (control != null)
            {
                control.Enabled = false;
            }

            return base.Execute();
        }
    }

    public class WriteFixedStatusModeOperation : WriteHotItemsOperation
    {
        public WriteFixedStatusModeOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// Outside simulation this always passes. In simulation it fails, with the error box, only
        /// when Description_Str16 exists with a non-null value other than SOFTWARE FIXEDTV. A
        /// missing item or a null value passes.
        /// </summary>
        public override bool Execute()
        {
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                DataItem dataitem = _DeviceWidget.GetItem("Description_Str16");

                if (dataitem != null && dataitem.Value != null && Convert.ToString(dataitem.Value) != "SOFTWARE FIXEDTV")
                {
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                               _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " +
                                               DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                return true;
            }
        }
    }

    public class WriteAlertOperation : WriteHotItemsOperation
    {
        public WriteAlertOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        /// <summary>
        /// In simulation, the selected entry of AlertSimulationCode names a second enum item. If
        /// that item is hot, 1 is written to it for any nonzero value and 0 for zero. The method
        /// returns true on every path.
        /// </summary>
        public override bool Execute()
        {
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                var dataItemName = this.Device.NDDADeviceConfiguration.GetDataItemTag("AlertSimulationCode");
                EnumDataItem simulationCode = _DeviceWidget.GetItem("AlertSimulationCode") as EnumDataItem;
                if (simulationCode != null)
                {
                    // The lookup goes through the current enum value's name, so the item written
                    // is the one that entry names, not AlertSimulationCode itself.
                    simulationCode = _DeviceWidget.GetItem(simulationCode.CurrentEnumDataValue.Name) as EnumDataItem;
                    if (simulationCode != null && simulationCode.IsHot)
                    {
                        bool enable = Convert.ToInt16(simulationCode.Value) == 0 ? false : true;
                        EnableAllAlertConditions(enable, simulationCode.Name);
                    }
                }
            }
            return true;
        }

       /// <summary>
       /// Writes 1 or 0 to the named item; the returned status is not checked.
       /// </summary>
       private void EnableAllAlertConditions(bool condition,String AlertName)
        {
            int allowAlertConditions = condition ? 1 : 0;
            Device.Write(AlertName, allowAlertConditions);
        }
    }

    public class AcceptRecommendedValues : WriteHotItemsOperation
    {
        #region Constructors

        public AcceptRecommendedValues(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        { }

        #endregion
        #region Methods

        public override bool Execute()
        {
            // Both flags start true, so when RecommendedDensityFactor is missing or null, nothing
            // is written and the method returns true.
            bool querystatus = true;
            bool flowresult = true;
            DataItem densityItem = _DeviceWidget.GetItem("RecommendedDensityFactor");
            DataItem flowitemLiquid = _DeviceWidget.GetItem("RecommendedFlowFactorLiquid");
            DataItem flowitemGas = _DeviceWidget.GetItem("RecommendedFlowFactorGas");
            if (densityItem != null && densityItem.Value != null)
            {
                String queryMessage = ResourceProvider.GetString("GasProcessFluid");
                DataItem enableGasStdVol = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
                bool result = false;
                // The question ends with Liquid when EnableGasStdVolCalcs is false, and with Gas
                // otherwise.
                if (!Convert.ToBoolean(enableGasStdVol.Value))
                {
                    queryMessage += " Liquid ?";
                }
                else
                {
                    queryMessage += " Gas ?";
                }

                double recommendedFlowAct = Convert.ToDouble(flowitemLiquid.Value);
                double recommendedFlowActGas = Convert.ToDouble(flowitemGas.Value);
                // Differing factors need a Yes before any write; No returns false with nothing
                // written. Equal factors skip the question and are handled after the density
                // write.
                if (recommendedFlowAct != recommendedFlowActGas)
                {
                    result = ProlinkMessageBox.Show(queryMessage, ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Warning) == MessageBoxResults.Yes;
                    if (!result)
                    {
                        return false;
                    }
                }

                // This is reached with result true only after a Yes. The Gas feature picks the gas
                // factor, otherwise the liquid one is used, and a null factor returns false before
                // the density write. Example: liquid 1.02 and gas 0.98, answered Yes with Gas
                // enabled, writes 0.98 to PressureCorrectionFactorForFlow.
                if (result && flowitemLiquid.Value != flowitemGas.Value)
                {
                    if (Device.IsFeatureEnabled("Gas"))
                    {
                        if (flowitemGas.Value != null)
                        {
                            if (StatusCode.IsGood(Device.Write("PressureCorrectionFactorForFlow", flowitemGas.Value)))
                            {
                                flowresult = true; // Pressure Correction Factor for Mass and GSV Flows
                            }
                            else
                            {
                                flowresult = false; // Pressure Correction Factor for Mass and GSV Flows
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        if (flowitemLiquid.Value != null)
                        {
                            if (StatusCode.IsGood(Device.Write("PressureCorrectionFactorForFlow", flowitemLiquid.Value)))
                            {
                                flowresult = true; // Pressure Correction Factor for Volume Flow
                            }
                            else
                            {
                                flowresult = false; // Pressure Correction Factor for Volume Flow
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }

                // The density factor is written whenever it is present and the question, if asked,
                // was answered Yes.
                if (StatusCode.IsGood(Device.Write("PressureCorrectionFactorForDensity", densityItem.Value)))
                {
                    querystatus = true;                                              // Pressure Correction on Density
                }
                else
                {
                    querystatus = false;
                }

                // Equal factors write the liquid value, the same number as the gas one, to the
                // flow correction item.
                if (recommendedFlowAct == recommendedFlowActGas)
                {
                    if (StatusCode.IsGood(Device.Write("PressureCorrectionFactorForFlow", flowitemLiquid.Value)))
                    {
                        flowresult = true;
                    }
                    else
                    {
                        flowresult = false;
                    }
                }
            }

            // A failure of either the flow or the density write shows FailedtoWrite with the
            // write-protection text and time. The method returns false once the box reports OK.
            if (!flowresult || !querystatus)
            {
                if (ProlinkMessageBox.Show(ResourceProvider.GetString("FailedtoWrite") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                                           "\n"+ System.DateTime.Now, Device.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error)
                                           == MessageBoxResults.OK)
                {
                    return false;
                }
            }

            return true;
        }
        #endregion
    }
}
