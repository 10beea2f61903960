/*
 * Controls the header and wizard buttons of the flow simulation screen. InitializeSubscription
 * sets this widget's header, choosing the key from the internal-simulation feature and whether the
 * label contains "Task7". BeforeReadItems finds the standard or Task7 flow screen before each read
 * and sets that wizard's buttons to (true, false, true).
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;

namespace Pelvato.Device
{
    public class SimulationFlowScreenMediator : WidgetMediatorBase
    {
        public SimulationFlowScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            string DescriptionPage = string.Empty;
            // The header is set only when this widget is a Widget. The four keys match those
            // chosen by the flow-rate page's SetWidgetHeader.
            Widget wizardWidget = this._DeviceWidget.Widget as Widget;
            if (wizardWidget != null)
            {
                    if (Device.IsFeatureEnabled("IsInteralSimulationSelected"))
                    {
                        DescriptionPage = this._DeviceWidget.Definition.Label.Contains("Task7") ? "Task7SimulationFlowWidget_label" : "SimulationFlowWidget_label";
                    }
                    else
                    {
                        DescriptionPage = this._DeviceWidget.Definition.Label.Contains("Task7") ? "Task7ExternalFlowSimulationScreenLastScreen" : "ExternalSimulationFlowWidget_label";
                    }
                    wizardWidget.SetHeaderLabel(DescriptionPage);
            } 
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            var conGUisimulationFlowWidget = this.Device.Context.GetWidget("SimulationFlowScreen");
            var task7FlowSimulationScreenWidget = this.Device.Context.GetWidget("Task7SimulationFlowScreen");
            if (conGUisimulationFlowWidget != null)
            {
                this.SetWidgetHeader(conGUisimulationFlowWidget);
            }
            else if (task7FlowSimulationScreenWidget != null)
            {
                this.SetWidgetHeader(task7FlowSimulationScreenWidget);
            }
        }

        /// <summary>
        /// Despite its name, this changes only the wizard buttons, not the header. It does nothing
        /// for a null widget or one that is not a WizardWidget.
        /// </summary>
        public void SetWidgetHeader(IDeviceWidget simulationFlowScreenWidget)
        {
            if (simulationFlowScreenWidget != null)
            {
                WizardWidget wizardWidget = simulationFlowScreenWidget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    wizardWidget.SetButtonState(true, false, true);
                }
            }
        }
    }
}
