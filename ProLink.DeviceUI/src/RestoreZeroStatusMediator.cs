/*
 * Decides whether the factory-zero, prior-zero and auto-zero buttons can be pressed, on setup and
 * again after any device value change other than PerformAutoFlowZero. When any custody-transfer
 * feature is set and no security breach is flagged, every present button is disabled. Otherwise
 * each button is enabled, except RestorePriorZero, which stays disabled for device type codes 361,
 * 42, 36 and 65.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    public class RestoreZeroStatusMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public RestoreZeroStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            SetRestoreButtonStatus();       
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name != "PerformAutoFlowZero")
            {
                SetRestoreButtonStatus();
            }
        }     

        public void SetRestoreButtonStatus()
        {
            // Controls missing from the widget, or ones that are not a ProLinkButton, are skipped
            // without error.
            string[] controlNames = { "RestoreFactoryZero", "RestorePriorZero", "PerformAutoZeroCalibration" };

            IProLinkControl control=null;
            ProLinkButton button=null;

            foreach (string name in controlNames)
            {
                control = _DeviceWidget.GetControl(name);
                if (control!=null)
                {
                    button = control as ProLinkButton;
                    if (button != null)
                    {
                        // The breach flag is read from the device once per present button, inside
                        // the loop. Example: custody transfer licensed with breach false disables
                        // all three buttons; breach true falls through to the per-button rules.
                        bool securityBreach = Device.ReadValue<bool>("6_SecurityBreach");

                        if (Device.IsFeatureSetMatch("CustodyTransfer Or IsCustodyTransferFeatureLicensed Or IsCustodyTransferTemporarlyLicensed Or IsCustodyTransferPermanentlyLicensed") && !securityBreach)
                        {
                            _DeviceWidget.DisableControl(button);
                        }
                        else
                        {
                            if (name == "RestorePriorZero")
                            {
                                if(Device.Identity.DeviceTypeCode == 361)
                                {
                                    _DeviceWidget.DisableControl(button);
                                    // continue skips the enable call below, so the button stays
                                    // disabled.
                                    continue;
                                }
                                if (Device.Identity.DeviceTypeCode == 42)
                                {                                 
                                        _DeviceWidget.DisableControl(button);
                                        continue;                                                               
                                }
                                if (Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 65)
                                {
                                    _DeviceWidget.DisableControl(button);
                                    continue;
                                }
                            }
                            _DeviceWidget.EnableControl(button);
                        }
                    }
                }
            }             
        }
    }
} // end namespace
