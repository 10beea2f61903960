/*
 * Handles a flow simulation screen. After each read it writes five simulation items to the device
 * in one batch. It then fills the ExternalFlowNote text with either a formatted note or an abort
 * message, based on the write status and the SheddingFrequencyatURV item. On Next it retitles
 * whichever simulation flow screen is registered, choosing the resource key from the
 * internal-simulation feature and this widget's label.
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
    class ExternalFlowSimulationMediator : WidgetMediatorBase
    {
        public ExternalFlowSimulationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        public override void OnNext()
        {
            // Both screens are looked up, but SimulationFlowScreen takes priority. If both are
            // registered, only it receives the header.
            var simulationFlowScreenWidget = Device.Context.GetWidget("SimulationFlowScreen");
            var task7SimulationFlowScreenWidget = Device.Context.GetWidget("Task7SimulationFlowScreen");

            if (simulationFlowScreenWidget != null)
            {
                SetWidgetHeader(simulationFlowScreenWidget);
                return;
            }
            if (task7SimulationFlowScreenWidget != null)
            {
                SetWidgetHeader(task7SimulationFlowScreenWidget);
            }
            
            
           
        }
        /// <summary>
        /// The key depends on two flags. IsInteralSimulationSelected chooses between simulation and
        /// external keys. A Task7 substring in this widget's own label, not the target screen's,
        /// chooses the Task7 variant. For example, internal off with label "Task7 External" gives
        /// Task7ExternalFlowSimulationScreenLastScreen. If the target does not hold a Widget, no
        /// header is set.
        /// </summary>
        public void SetWidgetHeader(IDeviceWidget simulationFlowScreenWidget)
        {
            string labelString = string.Empty;
            if (simulationFlowScreenWidget != null)
            {
                var widtget = simulationFlowScreenWidget.Widget as Widget;
                if (widtget != null)
                {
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
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var collectionToWrite = new ItemValueCollection();
            ItemResultCollection writeResultList;
            DiagnosticInfoCollection writeDiagnosticList;
            // SimulationEnable receives 2, and units, min, max and ramp time receive 0. All five
            // go in one write call, with the int and double types as shown.
            collectionToWrite.Add(new ItemValue { Name = "SimulationEnable", Value = (int)2 });
            collectionToWrite.Add(new ItemValue { Name = "simulation_units", Value = (double)0 });
            collectionToWrite.Add(new ItemValue { Name = "SimulationFlowmin", Value = (double)0 });
            collectionToWrite.Add(new ItemValue { Name = "SimulationFlowmax", Value = (double)0 });
            collectionToWrite.Add(new ItemValue { Name = "SimulationRampTime", Value = (double)0 });
            //write method
            StatusCode returnStatus = Device.Write(new OperationContext(), collectionToWrite, out writeResultList,
                                                   out writeDiagnosticList);
            // ExternalFlowNote is expected to be a ProLinkStaticTextBlock. Both message paths call
            // SetLabelText on it.
            var labelMsg = _DeviceWidget.GetControl("ExternalFlowNote") as ProLinkStaticTextBlock;
           
                // Only the overall write status decides the outcome. Per-item results and
                // diagnostics are not read.
                if (StatusCode.IsGood(returnStatus))
                {
                        var selDataItem = _DeviceWidget.GetItem("SheddingFrequencyatURV");
                        double sheddingFrequencyvalue;
                        // The value is first tested as numeric through its string form, then
                        // converted again for display with five decimals. For example, 123.4
                        // becomes 123.40000 in the ExternalFlowNote2 format.
                        if (double.TryParse(selDataItem.Value.ToString(), out sheddingFrequencyvalue))
                        {
                            string labelText = string.Format(Device.ResourceProvider.GetString("ExternalFlowNote2"),
                                              Convert.ToDouble(selDataItem.Value).ToString("0.00000"));
                            labelMsg.SetLabelText(labelText);
                        }
                        else
                        {
                            // A non-numeric frequency shows the same abort message as a failed
                            // write.
                            labelMsg.SetLabelText(Device.ResourceProvider.GetString("ExternalFlowAbortMessage"));
                        }
                    
                }
                else
                    labelMsg.SetLabelText(Device.ResourceProvider.GetString("ExternalFlowAbortMessage"));
            
           
        }
       
    }
}
