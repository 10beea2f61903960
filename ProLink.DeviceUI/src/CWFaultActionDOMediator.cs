/*
 * Adjusts the fault-action wizard after items are read on the discrete-output step. For device
 * type codes 70, 71, 72, 76, 78 and 79, and only on the widget named CWFaultActionDO, it checks
 * eight output-channel features. If none of them is enabled, it sets the separate fault-action
 * wizard to back off, next on, finish off. In every other case the wizard's buttons are left as
 * they were.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class CWFaultActionDOMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
         public CWFaultActionDOMediator( string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition )
            : base( name, dataConfiguration,widgetDefinition)
        {

        }

        public override void AfterReadItems( object source, ResultValueItemsEventArgs eventArgs )
        {
            base.AfterReadItems( source, eventArgs );

            if(Device.Identity.DeviceTypeCode == 70 || Device.Identity.DeviceTypeCode == 71 ||
                Device.Identity.DeviceTypeCode == 78 || Device.Identity.DeviceTypeCode == 76 ||
                Device.Identity.DeviceTypeCode == 72 || Device.Identity.DeviceTypeCode == 79)
            {
                // Any other widget using this mediator leaves the wizard untouched.
                if (_DeviceWidget.Name == "CWFaultActionDO")
                {
                    if (!Device.IsFeatureEnabled("IsChannelAPrimarymAOutput") &&
                        !Device.IsFeatureEnabled("IsChannelBSecondaryOutput") &&
                        !Device.IsFeatureEnabled("IsChannelCTertiaryOutput") &&
                        !Device.IsFeatureEnabled("IsChannelCFrequency") &&
                        !Device.IsFeatureEnabled("IsChannelBSecondaryFrequencyOutput") &&
                        !Device.IsFeatureEnabled("IsChannelDSecondaryFrequencyOutput") &&
                        !Device.IsFeatureEnabled("IsChannelBFrequencyOutput") &&
                        !Device.IsFeatureEnabled("IsChannelASecondaryFrequencyOutput"))
                    {
                        ApplyWizardButtonState();
                    }
                }
            }
        }

        /// <summary>
        /// Looks up the wizard through the device context rather than this widget; if it is absent
        /// or not a WizardWidget, the call does nothing.
        /// </summary>
        public void ApplyWizardButtonState()
        {

            IDeviceWidget widget = Device.Context.GetWidget("Task4ConfigureFaultActionWizard");
            if (widget != null)
            {
                WizardWidget control = widget.Widget as WizardWidget;
                if (control != null)
                {
                    control.SetButtonState(false, true, false);
                }

            }

        }
    }

} // end namespace
