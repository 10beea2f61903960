/*
 * After each read, sets a fixed unit margin on the flow rate control and on one of two frequency
 * controls chosen by device type code. Four independent conditions then decide whether to update
 * the I/O configuration wizard's buttons and run its status operation. Applybutton does that
 * update, and SetMarginforUnit skips controls that are not text controls. Hot items from the
 * screen are cleared at the end.
 */
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.Client;
using NLog;

namespace ProLink.DeviceUI
{
    public class Gen5ConfigFO1ProcVarMediator : WidgetMediatorBase
    {
        public Gen5ConfigFO1ProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            this.SetMarginforUnit("FrequencyOutputFlowrate");

            // Type codes 70, 76 and 79 use FrequencyOutputFrequency; every other code uses
            // FrequencyInputFrequency.
            if (Device.Identity.DeviceTypeCode == 76 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 70)
            {
                this.SetMarginforUnit("FrequencyOutputFrequency");
            }
            else
            {
                this.SetMarginforUnit("FrequencyInputFrequency");
            }

            #region FO1 And FO2 Logic

            // Each condition is its own if, so a device meeting two of them triggers Applybutton
            // twice in one read. All four conditions require the FO configuration grid widget by
            // name.
            if (Device.IsGen5Device && _DeviceWidget.Name == "ConfigIOFOConfigurationPropertyGridWidget" && !Device.IsFeatureSetMatch("IsChannelBLicensed") && !Device.IsFeatureSetMatch("IsChannelDLicensed"))
            {
                Applybutton();
            }
            
            if (Device.IsGen5Device && _DeviceWidget.Name == "ConfigIOFOConfigurationPropertyGridWidget" && Device.IsFeatureSetMatch("IsChannelBLicensed") 
                && Device.IsFeatureSetMatch("IsChannelBSecondaryOutput") && !Device.IsFeatureSetMatch("IsChannelDLicensed"))
            {
                Applybutton();
            }
            
            if ((Device.Identity.DeviceTypeCode == 75 || Device.Identity.DeviceTypeCode == 79 || Device.Identity.DeviceTypeCode == 82) 
                                    && _DeviceWidget.Name == "ConfigIOFOConfigurationPropertyGridWidget")
            {
                this.Applybutton();
            }
            // For type code 76, a match of any of the five features joined by Or skips this call.
            if (Device.Identity.DeviceTypeCode == 76 && _DeviceWidget.Name == "ConfigIOFOConfigurationPropertyGridWidget"
                && !(Device.IsFeatureSetMatch("IsChannelBSecondaryOutput Or IsChannelASecondaryFrequencyOutput Or IsChannelBDiscreteOutput Or IsChannelASecondaryDiscreteOutput Or IsChannelBDiscreteInput")))
            {
                this.Applybutton();
            }
           #endregion

           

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
            IDeviceWidget __wizardwidget = Device.Context.GetWidget("Task2ConfigureIOWizard");
            if (__wizardwidget != null)
            {
                var __wizardwidgetcontrol = __wizardwidget.Widget as WizardWidget;
                if (__wizardwidgetcontrol != null)
                {
                    __wizardwidgetcontrol.SetButtonState(true, false, true);
                }
            }

            // The status operation runs on this widget whether or not the wizard was found.
            _DeviceWidget.ExecuteOperation("Task2StatusOperation");

        }
    }
}
