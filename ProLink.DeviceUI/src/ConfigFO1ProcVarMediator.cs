/*
 * After each read, sets a fixed unit margin on two text controls and, for certain device type
 * codes, may ask the I/O configuration wizard to update its buttons and run a status operation.
 * AfterReadItems chooses by type code, and Applybutton adds its own feature check before touching
 * the wizard. Hot items from the screen are cleared at the end of every read.
 */
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    public class ConfigFO1ProcVarMediator : WidgetMediatorBase

    {
        public ConfigFO1ProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            this.SetMarginforUnit("FrequencyOutputFlowrate");
            this.SetMarginforUnit("FrequencyInputFrequency");
            if (Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 39
                 || Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 42
                  || Device.Identity.DeviceTypeCode == 52 || Device.Identity.DeviceTypeCode == 421)
            {
                Applybutton();
            }
            // For type codes 36 and 361 the wizard path is taken only when the two frequency
            // channel features do not both match; Applybutton then checks its own features again.
            if (Device.Identity.DeviceTypeCode == 36 || Device.Identity.DeviceTypeCode == 361)
            {
                if (!(Device.IsFeatureSetMatch("ChannelBFrequency And ChannelCFrequency")))
                 {
                   Applybutton(); 
                }
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        private void SetMarginforUnit(string name)
        {
            TextControl __textcontrol = _DeviceWidget.GetControl(name) as TextControl;
            if (__textcontrol != null)
            {
                __textcontrol.SetunitMargin("4,5,0,0");
            }
        }

        public void Applybutton()
        {
            // Both the wizard update and the status operation are skipped when either discrete
            // output feature or the discrete input feature matches.
            if (!(Device.IsFeatureSetMatch("ChannelBDiscreteOutput Or ChannelCDiscreteOutput")) && !(Device.IsFeatureSetMatch("ChannelCDiscreteInput")))
            {
                IDeviceWidget __wizardwidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
                if (__wizardwidget != null)
                {
                    var __wizardwidgetcontrol = __wizardwidget.Widget as WizardWidget;
                    if (__wizardwidgetcontrol != null)
                    {
                        __wizardwidgetcontrol.SetButtonState(true, false, true);
                    }
                }

                _DeviceWidget.ExecuteOperation("Task2StatusOperation");
            }

        }
        }
    }
