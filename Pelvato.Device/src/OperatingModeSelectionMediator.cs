using System;
using ProLink.Controls;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace Pelvato.Device
{
    /// <summary>
    /// Mediator for the operating mode selection step: shows write protection status, drives the
    /// flow simulation wizard buttons, and sets the meter's simulation mode.
    /// </summary>
    class OperatingModeSelectionMediator : WidgetMediatorBase
    {
        public OperatingModeSelectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
                    : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region IWidgetMediator members
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            var WriteProtectStatus = _DeviceWidget.GetItem("HART_EnableWriteProtection");
            IProLinkStatusControl protect = _DeviceWidget.GetControl("WriteProtectStatus") as IProLinkStatusControl;

            // Convert.ToInt16 throws if the protection flag's device value is not numeric; the
            // status is only set to on, never cleared here.
            if (Convert.ToInt16(WriteProtectStatus.DeviceValue) == 1)
            {
                if (protect != null)
                {
                    protect.SetStatus("WriteProtectModeOn");
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            var WriteProtectStatus = _DeviceWidget.GetItem("HART_EnableWriteProtection");
            IProLinkStatusControl protect = _DeviceWidget.GetControl("WriteProtectStatus") as IProLinkStatusControl;

            if (Convert.ToInt16(WriteProtectStatus.DeviceValue) == 1)
            {
                if (protect != null)
                {
                    protect.SetStatus("WriteProtectModeOn");
                }
            }
        }



       public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
           base.AfterReadItems(source, eventArgs);

           // Validate Wizard button is disabled if meter is currently set to normal flow
           // or currently in flow simulation
           DataItem exit = _DeviceWidget.GetItem("Exit");
           // Normal measurement or exit selected means no simulation is active, so the wizard's
           // middle button stays locked.
           if (Convert.ToBoolean(_DeviceWidget.GetItem("NormalFlowMeasurement").Value)
               || Convert.ToBoolean(exit.Value))
           {
               SetButtonState(false);
           }
           else
           {
               SetButtonState(true);
           }
        }

        /// <summary>
        /// Set the button state based on change in operating mode selection widget And
        /// also set the buttons for both wizards (Wizard 3 and Wizard 7)
        /// basic on which wizard is active
        /// There can be situation when same widget will linked to 2 different Wizards
        /// </summary>
        /// <param name="value">true/false</param>
        public void SetButtonState(bool value)
        {
            

            // Set wizard state provided operating mode is simulate flow widget is in foucs
            IDeviceWidget wizard3 = Device.Context.GetWidget("Task3SimulateFlowWizard");
            // Wizard 7 Performance Diagnostics
            IDeviceWidget wizard7 = Device.Context.GetWidget("Task7FlowSimulationWizard");

            // Only one wizard is updated: wizard 3 takes priority, and wizard 7 is used only when
            // wizard 3 is not open.
            if (wizard3 != null)
            {
                SetWizardButtonState(wizard3, value);
            }
            else if(wizard7 != null)
            {
                SetWizardButtonState(wizard7, value);
            }
        }

        /// <summary>
        /// set the wizard button state of basis operation mode widget state
        /// </summary>
        /// <param name="operatingModeWidget">wizard3 or wizard7 state</param>
        /// <param name="value">true/false</param>
        public void SetWizardButtonState(IDeviceWidget operatingModeWidget, bool value)
        {
            if (operatingModeWidget != null)
            {
                WizardWidget wizard = operatingModeWidget.Widget as WizardWidget;
                if (wizard != null)
                {
                    // Buttons change only when this widget is the active wizard page, so another
                    // page's buttons are left alone.
                    if (wizard.GetActiveWidegt() == _DeviceWidget.Definition.Name)
                    {
                        if (value)
                        {
                            // true enables only the middle button; false enables only the third.
                            wizard.SetButtonState(false, true, false);
                        }
                        else
                        {
                            wizard.SetButtonState(false, false, true);
                        }
                    }
                }
            }
        }


         public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "NormalFlowMeasurement" || eventArgs.Item.Name == "Exit")
            {
                    SetButtonState(false);
            }

            if (eventArgs.Item.Name == "InternalFlowSimulation" || eventArgs.Item.Name == "ExternalFlowSimulation")
            {
                SetButtonState(true);
            }

            //Configure meter sim accordingly
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                switch (eventArgs.Item.Name)
                {
                    case "InternalFlowSimulation":
                        Device.Write("SimulationEnable", 1);
                        break;
                    case "ExternalFlowSimulation":
                        Device.Write("SimulationEnable", 2);
                        break;
                    default:
                        break;
                }
            }     
              
       }
        #endregion
    }
}
