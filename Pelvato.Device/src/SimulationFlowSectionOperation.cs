/*
 * Checks flow-simulation preconditions, records whether internal or external simulation was
 * chosen, and only then defers to the PropertyGridWriteHotItemsOperation base Execute. Execute
 * returns false in four cases: the primary analog output variable code has no device value, the
 * device reports PARAMS_NOT_CONFIG, that variable code is 6, or internal simulation is chosen on
 * device type 0x3f without the license bit. Every case except the first shows a warning or failure
 * dialog. The choice is stored in the IsInteralSimulationSelected data item definition. The base
 * Execute runs only when internal simulation is not selected.
 */
namespace Pelvato.Device
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.DeviceUI;
    using ProLink.MessageBox;
    using System;
    using System.Linq;
    using System.Text;
    using System.Windows;
    public class SimulationFlowSectionOperation : PropertyGridWriteHotItemsOperation, IOperation, IDisposable
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="SimulationFlowSectionOperation" /> class. 
        /// </summary>
        public SimulationFlowSectionOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            if (_DeviceWidget.GetItem("PrimaryMAOVariableCode").DeviceValue == null)
            {
                return false;
            }
            if (Device.ReadValue<bool>("PARAMS_NOT_CONFIG"))
            {
                ProlinkMessageBox.Show(this.Device.ResourceProvider.GetString("Invalid_config_alert_restart_method_label"), this.Device.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }
            else
            {
                if (this._DeviceWidget.GetItem("PrimaryMAOVariableCode").DeviceValue != null)
                {
                    // Device type code 115 gets its own SimulationFailure8800DHR7 text, and all
                    // other types get the generic SimulationFailure text; both paths return false.
                    if (Convert.ToInt16(this._DeviceWidget.GetItem("PrimaryMAOVariableCode").DeviceValue) == 6)
                    {
                        StringBuilder sb = new StringBuilder();
                        if (Device.Identity.DeviceTypeCode == 115)
                        {
                            sb.Append(_DeviceWidget.ResourceProvider.GetString("SimulationFailure8800DHR7"));
                            ProlinkMessageBox.Show(sb.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);

                        }
                        else
                        {
                            sb.Append(_DeviceWidget.ResourceProvider.GetString("SimulationFailure"));
                            ProlinkMessageBox.Show(sb.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                        }
                        return false;
                    }
                }
                DataItem internalFlowSimulationDI = _DeviceWidget.GetItem("InternalFlowSimulation");
                DataItemDefinition IsInteralSimulationSelectedDI = Device.GetDataItemDefinition("IsInteralSimulationSelected");
                // Both options are checked in order, so if both are true the stored value ends as
                // "2". If neither is true, the definition keeps whatever value it already had.
                foreach (string item in new[] { "InternalFlowSimulation", "ExternalFlowSimulation" })
                {
                    if (Convert.ToBoolean(_DeviceWidget.GetItem(item).Value))
                    {
                        switch (item)
                        {
                            case "InternalFlowSimulation":
                                {

                                    IsInteralSimulationSelectedDI.Value = "1";
                                    break;
                                }
                            case "ExternalFlowSimulation":
                                {
                                    IsInteralSimulationSelectedDI.Value = "2";
                                    break;
                                }
                        }
                    }
                }
                if (Device.Identity.DeviceTypeCode == 0x3f && IsInteralSimulationSelectedDI.Value == "1")
                {
                    object licenseStateValue = null;
                    if (StatusCode.IsGood(Device.Read("license_state_0", out licenseStateValue)))
                    {
                        if (licenseStateValue != null)
                        {
                            // Only bit 0 of license_state_0 is tested: 6 gives 6 & 1 = 0 and
                            // blocks internal simulation, while 7 gives 1 and continues. A failed
                            // read or a null value skips the check and lets execution continue.
                            if ((Convert.ToInt16(licenseStateValue) & 1) != 0x01)
                            {
                                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("InternalFlowSimulationLicenseMessage"), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
                                return false;
                            }
                        }
                    }
                }
                // With internal simulation selected the method returns true without running the
                // base Execute; otherwise the base result becomes this method's result.
                if (!Convert.ToBoolean(internalFlowSimulationDI.Value))
                {
                    return base.Execute();
                }
                return true;
            }
        }

    }

}
