/*
 * After each widget read, sets up the steps of the analog-output trim wizard "mATrim1Wizard". In
 * simulation or offline mode it seeds the two target fields with 4 and 20. On the output steps it
 * also writes a value straight into "AnalogOutput", and on every listed step it sets the wizard's
 * three button flags for that step. On hardware it writes 4 or 20 to "PVFixedCurrent" through the
 * collection-based Write, then sets the buttons. Closing or deactivating the widget writes 0 to
 * "PVFixedCurrent", so whichever way the user leaves, that item is reset.
 */
using System;
using System.Linq;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class AnalogOutputTrimMediator8712E : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public AnalogOutputTrimMediator8712E(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        /// <summary>
        /// Base handling runs first, so values the read just stored are in place before this method
        /// overwrites fields and button states. The branch is picked by the widget's own name, so
        /// one mediator class serves several wizard pages. A name not listed falls through every
        /// case: on hardware nothing changes, and in simulation only the two target fields are set.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Either feature flag selects the direct-value path; only when both are off is the
            // device treated as hardware.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                // Set first enter widget to 4mA
                _DeviceWidget.SetValue("SetOutputTo", 4);
                // Both targets are set on every read in this path, whatever page is showing.
                _DeviceWidget.SetValue("SetOutputTo20", 20);
                switch (_DeviceWidget.Name)
                {
                    // Set 4mA Output
                    case "4mATrim1OutputWidget":
                        // Modbus change this value from 4 to 3.999 mA. 8712 specific
                        Device.Write("AnalogOutput", 3.999); // Fixed current in mA

                        // The wizard is looked up on each read rather than kept in a field. If the
                        // widget found is not a WizardWidget, the as cast yields null and the
                        // buttons keep their previous state.
                        WizardWidget wz1 = Device.Context.GetWidget("mATrim1Wizard").Widget as WizardWidget; // without Modbus modification
                        if (wz1 != null)
                        {
                            // Each case passes its own combination of the three flags to the same
                            // wizard, so changing one page's pattern does not affect the others.
                            wz1.SetButtonState(false, true, true);
                        }
                        break;
                    
                    // Primary 4mA Output
                    case "4mAPrimarymAOutputActualWidget":
                        // The primary pages write nothing to the device; they only change the
                        // wizard buttons.
                        WizardWidget wz3 = Device.Context.GetWidget("mATrim1Wizard").Widget as WizardWidget; // without Modbus modification
                        if (wz3 != null)
                        {
                            wz3.SetButtonState(true, true, false);
                        }
                        break;

                    // Set 20mA Output
                    case "20mAPrimarymAOutputActualWidget":
                        WizardWidget wz4 = Device.Context.GetWidget("mATrim1Wizard").Widget as WizardWidget; // without Modbus modification
                        if (wz4 != null)
                        {
                            wz4.SetButtonState(true, false, true);
                        }
                        break;

                    // Primary 20mA Output
                    case "20mATrim1OutputWidget":
                        // Modbus change this value from 20 to 19.998 mA. 8712 specific
                        Device.Write("AnalogOutput", 19.998); // Fixed current in mA
                        WizardWidget wz2 = Device.Context.GetWidget("mATrim1Wizard").Widget as WizardWidget; // without Modbus modification
                        if (wz2 != null)
                        {
                            wz2.SetButtonState(false, true, false);
                        }
                        break;

                }
            }
            else // Hardware
            {
                switch (_DeviceWidget.Name)
                {
                    // Set 4mA Output
                    case "4mATrim1OutputWidget":
                        _DeviceWidget.SetValue("SetOutputTo", 4);
                        float fixedCurrent = 4f;
                        // The float is wrapped in a one-item collection because this Write
                        // overload takes a collection and returns results through out parameters.
                        ItemValue pVFixedCurrentHart = new ItemValue { Name = "PVFixedCurrent", Value = fixedCurrent };
                        ItemValueCollection pVFixedCurrent = new ItemValueCollection();
                        pVFixedCurrent.Add(pVFixedCurrentHart);
                        ItemResultCollection itemResultCollection = null;
                        DiagnosticInfoCollection diagnosticInfoCollection = null;
                        // The returned results and diagnostics land in locals, and the button
                        // update below runs whatever they hold.
                        Device.Write(new OperationContext(){}, pVFixedCurrent, out itemResultCollection ,out diagnosticInfoCollection);
                        
                        WizardWidget wz1 = Device.Context.GetWidget("mATrim1Wizard").Widget as WizardWidget; // without Modbus modification
                        if (wz1 != null)
                        {
                            wz1.SetButtonState(false, true, false);
                        }
                        break;
                    // Set 20mA Output
                    case "20mATrim1OutputWidget":
                        // The 20 mA page mirrors the 4 mA page with differently named locals. All
                        // switch sections share one scope in C#, so reusing names like
                        // fixedCurrent would not compile.
                        _DeviceWidget.SetValue("SetOutputTo20", 20);
                        
                        float fixedCurrent20 = 20f;
                        ItemValue pVFixedCurrent20Hart = new ItemValue { Name = "PVFixedCurrent", Value = fixedCurrent20 };
                        ItemValueCollection pVFixedCurrent20 = new ItemValueCollection();
                        pVFixedCurrent20.Add(pVFixedCurrent20Hart);
                        ItemResultCollection itemResultCollection20 = null;
                        DiagnosticInfoCollection diagnosticInfoCollection20 = null;
                        Device.Write(new OperationContext() { }, pVFixedCurrent20, out itemResultCollection20, out diagnosticInfoCollection20);
                        
                        WizardWidget wz2 = Device.Context.GetWidget("mATrim1Wizard").Widget as WizardWidget; // without Modbus modification
                        if (wz2 != null)
                        {
                            // On hardware both output pages leave the wizard with the same button
                            // pattern, unlike the simulated path.
                            wz2.SetButtonState(false, true, false);
                        }
                        break;

                }
            }
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Writes 0 to the item the hardware path set to 4 or 20. OnWidgetDeactivate does the
            // same, so the value is reset on either exit route.
            Device.Write("PVFixedCurrent", 0); // without Modbus modification

        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            Device.Write("PVFixedCurrent", 0); // without Modbus modification
        }
    }
}
