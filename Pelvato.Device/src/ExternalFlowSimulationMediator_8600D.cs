/*
 * Performs the same work after each read as ExternalFlowSimulationMediator. It writes the same
 * five simulation items in one batch and then sets ExternalFlowNote from the write status and
 * SheddingFrequencyatURV. On Next it retitles only SimulationFlowScreen, with no
 * Task7SimulationFlowScreen fallback, while still applying the Task7 check on this widget's label.
 */
using System;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Windows.Controls;

namespace Pelvato.Device
{
    class ExternalFlowSimulationMediator_8600D : WidgetMediatorBase
    {
        public ExternalFlowSimulationMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var collectionToWrite = new ItemValueCollection();
            ItemResultCollection writeResultList;
            DiagnosticInfoCollection writeDiagnosticList;
            // SimulationEnable receives 2, and the four remaining simulation items are zeroed
            // together in one write.
            collectionToWrite.Add(new ItemValue { Name = "SimulationEnable", Value = (int)2 });
            collectionToWrite.Add(new ItemValue { Name = "simulation_units", Value = (double)0 });
            collectionToWrite.Add(new ItemValue { Name = "SimulationFlowmin", Value = (double)0 });
            collectionToWrite.Add(new ItemValue { Name = "SimulationFlowmax", Value = (double)0 });
            collectionToWrite.Add(new ItemValue { Name = "SimulationRampTime", Value = (double)0 });
            //write method
            StatusCode returnStatus = Device.Write(new OperationContext(), collectionToWrite, out writeResultList,
                                                   out writeDiagnosticList);
            var labelMsg = _DeviceWidget.GetControl("ExternalFlowNote") as ProLinkStaticTextBlock;

            // Only the overall status is tested. The per-item results and diagnostics are ignored.
            if (StatusCode.IsGood(returnStatus))
            {
                var selDataItem = _DeviceWidget.GetItem("SheddingFrequencyatURV");
                double sheddingFrequencyvalue;
                // A value that parses as a double is shown with five decimals through the
                // ExternalFlowNote2 format; for example, 7 shows as 7.00000. Any other value shows
                // the abort message.
                if (double.TryParse(selDataItem.Value.ToString(), out sheddingFrequencyvalue))
                {
                    string labelText = string.Format(Device.ResourceProvider.GetString("ExternalFlowNote2"),
                                      Convert.ToDouble(selDataItem.Value).ToString("0.00000"));
                    labelMsg.SetLabelText(labelText);
                }
                else
                {
                    labelMsg.SetLabelText(Device.ResourceProvider.GetString("ExternalFlowAbortMessage"));
                }

            }
            else
                labelMsg.SetLabelText(Device.ResourceProvider.GetString("ExternalFlowAbortMessage"));


        }

        /// <summary>
        /// Does nothing when SimulationFlowScreen is not registered or does not hold a Widget.
        /// </summary>
        public override void OnNext()
        {
            string labelString = string.Empty;
            var simulationFlowScreenWidget = Device.Context.GetWidget("SimulationFlowScreen");
                if (simulationFlowScreenWidget != null)
                {
                    var widtget = simulationFlowScreenWidget.Widget as Widget;
                    if (widtget != null)
                    {
                        // IsInteralSimulationSelected chooses between simulation and external
                        // keys, and a Task7 substring in this widget's label chooses the Task7
                        // form of each.
                        if (Device.IsFeatureEnabled("IsInteralSimulationSelected"))
                        {
labelString = _DeviceWidget.Definition.Label.Contains("Task7") ? "Task7SimulationFlowWidget_label" : "SimulationFlowWidget_label";
                        }
                        else
                        {
                            labelString = _DeviceWidget.Definition.Label.Contains("Task7") ? "Task7ExternalFlowSimulationScreenLastScreen" : "ExternalSimulationFlowWidget_label";
                        }
                        widtget.SetHeaderLabel(labelString);
                    }

                }

        }
    }
}
