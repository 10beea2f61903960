/*
 * Sets the fault-action wizard's buttons after items are read on the digital-communication step.
 * The choice depends on the device type code and on which channel features are enabled or
 * licensed. Only the widget named CWFaultActionDigitalComm is handled, and device type codes other
 * than 70, 71, 72, 76 and 78 leave the wizard untouched. The private helper finds the wizard
 * through the device context, so this widget changes the buttons of another widget.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class CWFaultActionDigitalCommMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
         public CWFaultActionDigitalCommMediator( string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition )
            : base( name, dataConfiguration,widgetDefinition)
        {

        }

        public override void AfterReadItems( object source, ResultValueItemsEventArgs eventArgs )
        {
            base.AfterReadItems( source, eventArgs );

            if (_DeviceWidget.Name == "CWFaultActionDigitalComm")
            {
                switch (Device.Identity.DeviceTypeCode)
                {
                    case 70:
                    case 71:
                    case 76:
                        {
                            // The checks run in order and the first match wins. Channel A or B
                            // licensed leaves the buttons alone, and the listed input
                            // configurations give back off, next on, finish off. After that,
                            // channel C or D licensed leaves them alone, and anything else also
                            // gives back off, next on, finish off. Example: channel B licensed
                            // with a channel D primary input takes the first branch, so nothing
                            // changes.
                            if (Device.IsFeatureEnabled("IsChannelALicensed") || Device.IsFeatureEnabled("IsChannelBLicensed"))
                            {
                                // This break leaves the whole switch, skipping any button change.
                                break;
                            }

                            else if ((Device.IsFeatureEnabled("IsChannelCDiscreteInput") &&
                                Device.IsFeatureEnabled("IsChannelDSecondaryDiscreteInput")) ||
                                Device.IsFeatureEnabled("IsChannelDPrimaryInput") ||
                                Device.IsFeatureEnabled("IsChannelDFrequencyInput") ||
                                Device.IsFeatureEnabled("IsChannelBDiscreteIntput"))
                            {
                                ApplyWizardButtonState(false,true,false);
                            }

                            else if (Device.IsFeatureEnabled("IsChannelCLicensed") || Device.IsFeatureEnabled("IsChannelDLicensed"))
                            {
                                break;
                            }
                            else
                            {
                                ApplyWizardButtonState(false,true,false);
                            }
							
                            break;
                        }

                    // For code 78, back and next are enabled only when the channel B output match
                    // and channel B licensing both hold.
                    case 78:
                        {
                            if (Device.IsFeatureSetMatch("IsChannelBSecondaryFrequencyOutput Or IsChannelBDiscreteOutput"))
                            {
                                if (Device.IsFeatureEnabled("IsChannelBLicensed"))
                                {
                                    ApplyWizardButtonState(true, true, false);
                                }
                            }
                            break;
                        }
                    case 72:
                        {
                            if (Device.IsFeatureSetMatch("IsChannelCFrequency Or IsChannelCSecondaryDiscreteOutput"))
                            {
                                ApplyWizardButtonState(true, true, false);
                            }
                            break;
                        }
                }
            }
         }

        private void ApplyWizardButtonState(bool backButton, bool nextButton, bool finishButton)
        {
            IDeviceWidget widget = Device.Context.GetWidget("Task4ConfigureFaultActionWizard");
            if (widget != null)
            {
                WizardWidget control = widget.Widget as WizardWidget;
                if (control != null)
                {
                    control.SetButtonState(backButton, nextButton, finishButton);
                }
            }
        }
    }
} // end namespace
