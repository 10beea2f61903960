/*
 * Drives the Ethernet settings screens inside the I/O configuration wizard. After every read or
 * device change, it enables or disables each port's speed and duplex items according to that
 * port's auto-negotiate flag. After a read it may also set the wizard's navigation buttons. That
 * happens only when the channel assignment read from the device is "6" and the screen matches the
 * device type: the port 2 screen for FT, the port 1 screen for TT.
 */
using System;
using System.Windows;
using System.Windows.Controls;

using NLog;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;

using ProLink.Controls;
using ProLink.Infrastructure;
using System.Windows.Forms;


namespace ProLink.DeviceUI
{
    public class EthernetSettingCommissioningWizardMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public EthernetSettingCommissioningWizardMediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name,dataConfiguration, widgetDefinition)
        {
            
        }

        #region methods
        /// <summary>
        /// Method for notifying that the read operation has been completed.
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            string channelB = string.Empty;
            
            // TT devices are checked on channel B and every other type on channel C; both results
            // land in channelB.
            if (Device.Identity.DeviceTypeCode == DeviceType.TT)
            {
                channelB = Device.ReadValue<string>("OutputChannelBTypeAssignment");
            }
            else
            {
                channelB = Device.ReadValue<string>("OutputChannelCTypeAssignment");
            }
            
            SetControlValues();
            
            // An empty or whitespace assignment skips the button update, and a device type other
            // than FT or TT never matches either branch.
            if (!string.IsNullOrWhiteSpace(channelB))
            {
                if (((Device.Identity.DeviceTypeCode == DeviceType.FT) && channelB.ToString() == "6") && _DeviceWidget.Name == "EthernetPort2ScreenWidget")
                {
                    ApplyWizardButtonState();
                }
                else if (((Device.Identity.DeviceTypeCode == DeviceType.TT) && channelB.ToString() == "6") && _DeviceWidget.Name == "EthernetPort1ScreenWidget")
                {
                    ApplyWizardButtonState();
                }


            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            SetControlValues();
                     
        }

        /// <summary>
        /// set Control values and its state (Enable/Disable/visibility) to its default state
        /// </summary>
        private void SetControlValues()
        {
            #region ModbusBCI
            // Auto-negotiate on locks both speed and duplex, but only when both items exist and
            // hold values; auto-negotiate off unlocks them. With no auto-negotiate value, neither
            // item is touched.
            DataItem autoNeg_A = _DeviceWidget.GetItem("AutoNegotiate_A");
            DataItem enetSpeedA = _DeviceWidget.GetItem("ChannelA_Port1_Speed");
            DataItem enetDuplexA = _DeviceWidget.GetItem("ChannelA_Port1_Duplex");
            if (autoNeg_A != null && autoNeg_A.Value != null)
            {
                if (Convert.ToBoolean(autoNeg_A.Value))
                {
                    if (enetSpeedA != null && enetSpeedA.Value != null && enetDuplexA !=null && enetDuplexA.Value != null)
                    {
                        enetSpeedA.Enabled = false;
                        enetDuplexA.Enabled = false;
                    }
                }
                else
                {
                    enetSpeedA.Enabled = true;
                    enetDuplexA.Enabled = true;
                }
            }

            // Port B follows the same rule with its own items, independently of port A.
            DataItem autoNeg_B = _DeviceWidget.GetItem("AutoNegotiate_B");
            DataItem enetSpeed_B = _DeviceWidget.GetItem("ChannelB_Port2_Speed");
            DataItem enetDuplex_B = _DeviceWidget.GetItem("ChannelB_Port2_Duplex");
            if (autoNeg_B != null && autoNeg_B.Value != null)
            {
                if (Convert.ToBoolean(autoNeg_B.Value))
                {
                    if (enetSpeed_B != null && enetSpeed_B.Value != null && enetDuplex_B != null && enetDuplex_B.Value != null)
                    {
                        enetSpeed_B.Enabled = false;
                        enetDuplex_B.Enabled = false;
                    }
                }
                else
                {
                    enetSpeed_B.Enabled = true;
                    enetDuplex_B.Enabled = true;
                }
            }
            #endregion            
        }

        /// <summary>
        /// Sets the navigation button state of the I/O configuration wizard
        /// </summary>
        private void ApplyWizardButtonState()
        {
            // Finds the wizard by widget name and sets its three button states; does nothing if
            // that widget is missing or is not a WizardWidget.
            IDeviceWidget parentWidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (parentWidget != null)
            {
                WizardWidget wizardWidget = parentWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    wizardWidget.SetButtonState(true, false, true);
                }
            }
        }
        #endregion
    }
}
