/*
 * Handles the scaled analog-output trim pages of the "ScaledAnalogTrimWizard". After a read, the 4
 * mA or 20 mA page copies the low or high value from "SetScaledRangeOutputWidget" into its
 * "SetScaleOutput" field and sets IsHot on it. In simulation or offline mode that page also writes
 * a value to "AnalogOutput". Before the 20 mA page reads, the wizard's Back button is disabled. On
 * hardware, 20 is then written to "PVFixedCurrent"; if the device rejects it, an error box is
 * shown and 0 is written to "eeprom_select". Closing or deactivating writes 0 to "PVFixedCurrent".
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class SetItemHotMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Holds the status of the PVFixedCurrent write made in BeforeReadItems and is read right
        /// after being set.
        /// </summary>
        StatusCode code;
        /// <summary>
        /// Value written to PVFixedCurrent before the 20 mA page reads.
        /// </summary>
        private readonly float pvCurrentLhigh = 20;

        public SetItemHotMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The range widget and its SetLow and SetHigh items are fetched before base handling.
            // They supply the page values below, so this mediator needs that widget present in the
            // same context.
            IDeviceWidget trimWidget = Device.Context.GetWidget("SetScaledRangeOutputWidget");
            DataItem trimlow = trimWidget.GetItem("SetLow");
            DataItem trimhigh = trimWidget.GetItem("SetHigh");
            base.AfterReadItems(source, eventArgs);

            switch (_DeviceWidget.Name)
            {
                case "4mAScaledTrim1OutputWidget":
                    if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        // Port out to current value
                        _DeviceWidget.SetValue("SetScaleOutput", trimlow.Value.ToString());
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                        // Simulation writes 3.999 for this page and 19.997 for the 20 mA page.
                        Device.Write("AnalogOutput", 3.999);
                    }
                    else
                    {
                        // The hardware path fetches SetLow again and stores its raw value, whereas
                        // the simulated path above stores it as a string.
                        DataItem pOref = trimWidget.GetItem("SetLow");
                        _DeviceWidget.SetValue("SetScaleOutput", pOref.Value);
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                    }

                    break;

                case "20mAScaledTrim1OutputWidget":
                    if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                    {
                        // Port out to current value
                        _DeviceWidget.SetValue("SetScaleOutput", trimhigh.Value.ToString());
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                        Device.Write("AnalogOutput", 19.997);
                    }
                    else
                    {
                        DataItem pOref = trimWidget.GetItem("SetHigh");
                        _DeviceWidget.SetValue("SetScaleOutput", pOref.Value);
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                    }
                    break;
            }
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            switch (_DeviceWidget.Name)
            {
                // Only the 20 mA page needs work before its read; other names pass through after
                // base handling.
                case "20mAScaledTrim1OutputWidget":
                    IDeviceWidget wizardWidgetItem = Device.Context.GetWidget("ScaledAnalogTrimWizard");
                    if (wizardWidgetItem != null)
                    {
                        WizardWidget wizardWidget = wizardWidgetItem.Widget as WizardWidget; // without Modbus modification
                        if (wizardWidget != null)
                        {
                            // Back is disabled on the 20 mA step, with null checks on both the
                            // widget lookup and the cast.
                            wizardWidget.SetBackButtonState(false);
                        }
                    }
                    if (!(Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline")))
                    {
                        // The write is made before the page's read, so the page reads after the
                        // device has been asked for 20.
                        code = Device.Write("PVFixedCurrent", pvCurrentLhigh);
                        if (StatusCode.IsError(code))
                        {
                            DisplayErrorMessage(code, "TransmitterRejectedValue");
                            // After the rejection is reported, ROMerror writes 0 to eeprom_select
                            // and shows a second box if that write also fails.
                            ROMerror();
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Builds a localized title line, then one line per line of the status message, each looked
        /// up as a resource key, then the current time. The first line is prefixed with the
        /// localized Device word and a colon; later lines are indented by spaces of the same width.
        /// For example, with "Device: " (8 characters) and the message "A\r\nB", the lines read
        /// "Device: " plus the text for A, then 8 spaces plus the text for B. The status is
        /// returned unchanged.
        /// </summary>
        private StatusCode DisplayErrorMessage(StatusCode _statusCode, string getMessage)
        {
            StringBuilder shortMessage = new StringBuilder();

            shortMessage.Append(_DeviceWidget.ResourceProvider.GetString(getMessage));
            shortMessage.Append("\r\n");
            if (!string.IsNullOrEmpty(_statusCode.Message))
            {
                string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool firstLine = true;

                foreach (string resource in _statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None))
                {
                    shortMessage.Append(prefix);
                    shortMessage.Append(_DeviceWidget.ResourceProvider.GetString(resource));
                    shortMessage.Append("\r\n");

                    if (firstLine)
                    {
                        prefix = new string(' ', prefix.Length);
                        firstLine = false;
                    }
                }
            }

            shortMessage.Append(DateTime.Now.ToString());

            ProlinkMessageBox.Show(
                shortMessage.ToString(),
                _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                ProLink.MessageBox.MessageBoxButtons.OK,
                MessageBoxImage.Error);

            return _statusCode;
        }

        private void ROMerror()
        {
            // IsGood is tested rather than IsError, so any status that is not good brings up the
            // second message.
            StatusCode statusCode = Device.Write("eeprom_select", 0);

            if (!StatusCode.IsGood(statusCode))
            {
                DisplayErrorMessage(statusCode, "eepromError");
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Both exit routes write 0 to PVFixedCurrent, resetting the 20 written before the 20
            // mA page read.
            Device.Write("PVFixedCurrent", 0);
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            Device.Write("PVFixedCurrent", 0);
        }
    }
}
