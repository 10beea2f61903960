/*
 * Drives the steps of an analog output trim screen. After each read it checks which widget
 * definition it serves. On simulated or offline connections it writes a value to AnalogOutput. On
 * HART-enabled devices it writes a fixed value to PVFixedCurrent. The scaled steps copy their
 * displayed value from the SetLowOutput or SetHighOutput item of SetScaledRangeOutputWidget, so
 * that widget must be registered in the context before those screens read. Deactivating or closing
 * the widget writes 0 to PVFixedCurrent through AnalogOutputUnFix.
 */
using System;
using System.Windows;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class AnalogOutputTrimMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Set to MilliampTrim1 by the unscaled 4 and 20 steps and tested before their HART writes.
        /// It is never cleared here, so it keeps its last value across reads.
        /// </summary>
        public string _trimName =    string.Empty;
        public AnalogOutputTrimMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        /// <summary>
        /// Base close logic runs first. Then PVFixedCurrent is written back to 0, replacing
        /// whatever fixed value AfterReadItems wrote.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            AnalogOutputUnFix(0);
        }

        /// <summary>
        /// Deactivation writes the same reset as closing, so PVFixedCurrent also returns to 0 when
        /// the widget is left without being closed.
        /// </summary>
        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
           AnalogOutputUnFix(0);
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // The connection type is matched by substring, so any type string containing
            // simulation or offline takes this path. SetOutputTo is preset as the integer 4, while
            // the HART path later stores the float 4.0.
            if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
            {
                _DeviceWidget.SetValue("SetOutputTo", (int)4);
                return;
            }
            
        }

        /// <summary>
        /// Each branch compares the definition name with one exact string. A definition has one
        /// name, so at most one branch runs per read. When a connection is neither simulation nor
        /// offline and IsHart is not enabled, no device write happens.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            if (_DeviceWidget.Definition.Name == "4mATrim1OutputWidget")
            {
                _trimName = "MilliampTrim1";
                // Simulated or offline: AnalogOutput receives 3.999 and the method returns before
                // the HART check.
                if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                {
                    Device.Write("AnalogOutput", 3.999);
                    return;
                }

                // HART path: the widget shows 4.0 and a one-item batch writes 4.0 to
                // PVFixedCurrent. The result and diagnostic collections are not examined.
                if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim1")
                {
                    ItemValueCollection itemValueCollection = new ItemValueCollection();
                    ItemResultCollection itemResultCollection = null;
                    DiagnosticInfoCollection diagnosticCollection = null;
                    _DeviceWidget.SetValue("SetOutputTo", (float)4.0);
                    itemValueCollection.Add(new ItemValue { Name = "PVFixedCurrent", Value = (float)4.0 });
                    Device.Write(new OperationContext(), itemValueCollection,
                                 out itemResultCollection,
                                 out diagnosticCollection);
                }
            }
            if (_DeviceWidget.Definition.Name == "4mAScaledTrim1OutputWidget")
            {
                
                // The low value comes from another registered widget. The step does nothing unless
                // both the item and its Value exist.
                var dataItem4MA3999Trim = Device.Context.GetWidget("SetScaledRangeOutputWidget").GetItem("SetLowOutput");


                if (dataItem4MA3999Trim != null && dataItem4MA3999Trim.Value != null)
                {
                    if (Device.Identity.ConnectionType.Contains("simulation") ||
                        Device.Identity.ConnectionType.Contains("offline"))
                    {
                        // The value is copied as text, and SetScaleOutput is marked hot after it
                        // is set.
                        _DeviceWidget.SetValue("SetScaleOutput", dataItem4MA3999Trim.Value.ToString());
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                        Device.Write("AnalogOutput", 3.999);
                        return;
                    }
                    // The HART write still sends 4.0 to PVFixedCurrent. The scaled value only
                    // changes what this widget displays.
                    if (Device.IsFeatureEnabled("IsHart"))
                    {
                        ItemValueCollection itemValueCollection = new ItemValueCollection();
                        ItemResultCollection itemResultCollection = null;
                        DiagnosticInfoCollection diagnosticCollection = null;
                        _DeviceWidget.SetValue("SetScaleOutput", dataItem4MA3999Trim.Value.ToString());
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                        itemValueCollection.Add(new ItemValue {Name = "PVFixedCurrent", Value = (float) 4.0});
                        Device.Write(new OperationContext(), itemValueCollection,
                                     out itemResultCollection,
                                     out diagnosticCollection);
                    }
                   
                   
                }
                
                

            }
            // The back button of mATrim1Wizard is turned off before any write, on every connection
            // type, as long as that wizard is registered and hosts a WizardWidget.
            if (_DeviceWidget.Definition.Name == "20mATrim1OutputWidget")
            {
                // back button should be disabled after next button has pressed and widget is screen loaded
                var wizardWidegt = Device.Context.GetWidget("mATrim1Wizard");
                if (wizardWidegt != null)
                {
                    var mATrimwidget = wizardWidegt.Widget as WizardWidget;
                    if (mATrimwidget != null)
                    {
                        mATrimwidget.SetBackButtonState(false);
                    }
                }
                _trimName = "MilliampTrim1";
                // Simulated or offline: SetOutputTo becomes the integer 20, AnalogOutput receives
                // 19.998, and the method returns.
                if (Device.Identity.ConnectionType.Contains("simulation") || Device.Identity.ConnectionType.Contains("offline"))
                {
                    _DeviceWidget.SetValue("SetOutputTo", (int)20);
                    Device.Write("AnalogOutput", 19.998);
                    return;
                }
                
                // HART path: the float 20.0 is both shown and written to PVFixedCurrent in a
                // single-item batch.
                if (Device.IsFeatureEnabled("IsHart") && _trimName == "MilliampTrim1")
                {
                    _DeviceWidget.SetValue("SetOutputTo", (float)20.0);
                    ItemValueCollection itemValueCollection = new ItemValueCollection();
                    ItemResultCollection itemResultCollection = null;
                    DiagnosticInfoCollection diagnosticCollection = null;
                    itemValueCollection.Add(new ItemValue { Name = "PVFixedCurrent", Value = (float)20.0 });
                    Device.Write(new OperationContext(), itemValueCollection,
                                 out itemResultCollection,
                                 out diagnosticCollection);
                }
            }


            // This branch follows the same pattern as the scaled 4 step, but it uses
            // ScaledAnalogTrimWizard for the back button and SetHighOutput for the displayed
            // value.
            if (_DeviceWidget.Definition.Name == "20mAScaledTrim1OutputWidget")
            {

                // back button should be disabled after next button has pressed and widget is screen loaded
                var wizardWidegt = Device.Context.GetWidget("ScaledAnalogTrimWizard");
                if (wizardWidegt != null)
                {
                    var mATrimwidget = wizardWidegt.Widget as WizardWidget;
                    if (mATrimwidget != null)
                    {
                        mATrimwidget.SetBackButtonState(false);
                    }
                }
                
                var dataItem20MA199962 = Device.Context.GetWidget("SetScaledRangeOutputWidget").GetItem("SetHighOutput");


                // Here only the item itself is tested before its Value is turned into text.
                if (dataItem20MA199962 != null)
                {
                    if (Device.Identity.ConnectionType.Contains("simulation") ||
                        Device.Identity.ConnectionType.Contains("offline"))
                    {
                        _DeviceWidget.SetValue("SetScaleOutput", dataItem20MA199962.Value.ToString());
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                        Device.Write("AnalogOutput", 19.998);
                        return;
                    }
                    // PVFixedCurrent receives 20.0 whatever high value is shown.
                    if (Device.IsFeatureEnabled("IsHart"))
                    {
                        _DeviceWidget.SetValue("SetScaleOutput", dataItem20MA199962.Value.ToString());
                        _DeviceWidget.GetItem("SetScaleOutput").IsHot = true;
                        ItemValueCollection itemValueCollection = new ItemValueCollection();
                        ItemResultCollection itemResultCollection = null;
                        DiagnosticInfoCollection diagnosticCollection = null;
                        itemValueCollection.Add(new ItemValue { Name = "PVFixedCurrent", Value = (float)20.0 });
                        Device.Write(new OperationContext(), itemValueCollection,
                                     out itemResultCollection,
                                     out diagnosticCollection);    
                    }
                    

                }

            }

        }
        

        /// <summary>
        /// Writes fixingValue unchanged as PVFixedCurrent in a one-item batch. Both callers pass
        /// the boxed integer 0, and the write results are discarded.
        /// </summary>
        private void AnalogOutputUnFix(object fixingValue)
        {
            var itemValueCollection = new ItemValueCollection();
            ItemResultCollection itemResultCollection = null;
            DiagnosticInfoCollection diagnosticCollection = null;
            itemValueCollection.Add(new ItemValue { Name = "PVFixedCurrent", Value = fixingValue });
            Device.Write(new OperationContext(), itemValueCollection,
                                                                    out itemResultCollection,
                                                                    out diagnosticCollection);
            
        }
    }
}
