/*
 * Manages a screen that fixes the analog output. On setup it resets SetOutputTo to 0, and on
 * simulated or offline connections it mirrors that value into the PVFixed_byDeviceStatus_3 item
 * and its status control. After a read on AnalogLoopTestWidget_CW it enables Task4PerformloopTest
 * buttons when this widget is the active step. On close it writes 0 to PVFixedCurrent and, under
 * simulation, 4 to AnalogOutput.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System.Timers;
using ProLink.Controls;

namespace Pelvato.Device
{
    public class FixAnalogOutputMediator : WidgetMediatorBase
    {
        public FixAnalogOutputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // SetOutputTo is zeroed first, so the test below takes the False branch whenever
            // GetItem returns that value.
            _DeviceWidget.SetValue("SetOutputTo", (int)0);
            if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
            {
                var dataItemSetOutputTo = _DeviceWidget.GetItem("SetOutputTo");
                if (dataItemSetOutputTo != null && dataItemSetOutputTo.Value != null)
                    {
                        // Without the PVFixed_byDeviceStatus_3 status control, the method returns
                        // and neither the device item nor the status is written.
                        var ctrl = _DeviceWidget.GetControl("PVFixed_byDeviceStatus_3") as IProLinkStatusControl;
                        if (ctrl == null) return;
                        if (ctrl != null)
                        {
                            if (Convert.ToDouble(dataItemSetOutputTo.Value) == 0)
                            {
                                Device.Write("PVFixed_byDeviceStatus_3", false);
                                ctrl.SetStatus("False");
                            }
                            else
                            {
                                Device.Write("PVFixed_byDeviceStatus_3", true);
                                ctrl.SetStatus("True");
                            }
                        }
                        
                }
            }
        }

       

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if(_DeviceWidget.Name=="AnalogLoopTestWidget_CW")
            {
                SetButtonState(true);
            }
        }

       
        /// <summary>
        /// Acts only when Task4PerformloopTest hosts a WizardWidget whose active step name equals
        /// this widget's definition name. A true value passes (true, false, true) and a false value
        /// passes (false, false, true), so only the first flag differs.
        /// </summary>
        public void SetButtonState(bool value)
        {
            var wizardWidgetTask4 = Device.Context.GetWidget("Task4PerformloopTest");
            if (wizardWidgetTask4 != null)
            {
                var widgetTask4 = wizardWidgetTask4.Widget as WizardWidget;
                if (widgetTask4 != null)
                {
                    if (widgetTask4.GetActiveWidegt() == _DeviceWidget.Definition.Name )
                    {
                        if (value)
                            widgetTask4.SetButtonState(true, false, true);
                        else
                            widgetTask4.SetButtonState(false, false, true);
                    }
                        
                }
                
            }
        }

      

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            
            // PVFixedCurrent is reset on every close. The AnalogOutput write instead depends on
            // the IsSimulation feature, not on the connection-type text used during setup.
            Device.Write("PVFixedCurrent", (int)0);
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                Device.Write("AnalogOutput", (double)4);
            }
            
        }
    }
}
