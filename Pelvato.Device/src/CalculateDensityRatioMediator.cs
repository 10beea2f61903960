using System;
using System.Linq;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Controls;

namespace Pelvato.Device
{
    /// <summary>
    /// Widget Mediator for the density ratio calculation
    /// </summary>
    internal class CalculateDensityRatioMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Primary constructor
        /// </summary>
        /// <param name="name">string models the name of the mediator</param>
        /// <param name="dataConfiguration">IDeviceWidget models the user control that refreshed data</param>
        /// <param name="widgetDefinition">WidgetDefinition models the user control that refreshed data</param>
        public CalculateDensityRatioMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Called immediately before calls are made to read field data.
        /// <param name="itemsToReadCollection">source of the event.</param>
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // The base read runs first so the wizard buttons are set only after the framework has
            // prepared the read.
            base.BeforeReadItems(itemsToReadCollection);

            // The wizard is optional; when it is not open, or is not a WizardWidget, the buttons
            // are left alone.
            IDeviceWidget widget = Device.Context.GetWidget("SetDensityRatioWizard");
            if (widget != null)
            {
                WizardWidget wizWidget = widget.Widget as WizardWidget;
                if (wizWidget != null)
                {
                    // Update and Next are enabled and Back is disabled before each read, so the
                    // user can always move on from this step.
                    wizWidget.SetButtonState(FinishButtonState: true, BackButtonState: false, NextButtonState: true);
                }
            }
        }

        /// <summary>
        /// Called after the widget has written out items
        /// </summary>
        /// <param name="source">source of the event.</param>
        /// <param name="eventArgs">information about the event.</param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);         
            // After a write the density fields are enabled again, since editing one of them may
            // have locked its partner in UserValueChanged.
            _DeviceWidget.EnableItems(new string[] { "FixedProcessDensity", "FixedProcessDensityUnits", "baseDensityUnits", "baseDensityValue" });
        }

        /// <summary>
        /// Called after the widget has read items from the field device.
        /// </summary>
        /// <param name="source">source of the event.</param>
        /// <param name="eventArgs">information about the event.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // A fresh read replaces any edited values, so every value and units pair locked during
            // editing is unlocked again.
            _DeviceWidget.EnableItems(new string[]{"ProcessPressure", "ProcessPressureUnits", 
                                                   "BasePressure", "BasePressureUnits",
                                                   "FixedProcessTemperature", "FixedProcessTemperatureUnits",
                                                                     "BaseTemperature" ,  "BaseTemperatureUnits" });

            _DeviceWidget.EnableItems(new string[] { "baseDensityValue", "baseDensityUnits", "FixedProcessDensity", "FixedProcessDensityUnits" });
           
        }

        /// <summary>
        /// Gets called after the user changes the value of the item's editor control.
        /// </summary>
        /// <param name="sender">Object that triggered the event.</param>
        /// <param name="eventArgs">Arguments detailing the item that sent the event and its value.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Each value is paired with its units: while one side holds an edited value its
            // partner is locked, so a value and a unit are never changed in the same write.
            if (eventArgs.Item.IsHot)//Item.IsHot indicates if the value was read from the device and then written to the form
            {
                // Names are case sensitive and the density pair uses lower camel case, so the
                // strings must match the item definitions exactly; unknown names are ignored.
                switch (eventArgs.Item.Name)
                {
                    case "ProcessPressureUnits":
                        _DeviceWidget.DisableItem("ProcessPressure");
                        break;
                    case "ProcessPressure":
                        _DeviceWidget.DisableItem("ProcessPressureUnits");
                        break;
                    case "BasePressureUnits":
                        _DeviceWidget.DisableItem("BasePressure");
                        break;
                    case "BasePressure":
                        _DeviceWidget.DisableItem("BasePressureUnits");
                        break;
                    case "FixedProcessTemperatureUnits":
                        _DeviceWidget.DisableItem("FixedProcessTemperature");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.DisableItem("FixedProcessTemperatureUnits");
                        break;
                    case "BaseTemperatureUnits":
                        _DeviceWidget.DisableItem("BaseTemperature");
                        break;
                    case "BaseTemperature":
                        _DeviceWidget.DisableItem("BaseTemperatureUnits");
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.DisableItem("FixedProcessDensityUnits");
                        break;
                    case "FixedProcessDensityUnits":
                        _DeviceWidget.DisableItem("FixedProcessDensity");
                        break;
                    case "baseDensityValue":
                        _DeviceWidget.DisableItem("baseDensityUnits");
                        break;
                    case "baseDensityUnits":
                        _DeviceWidget.DisableItem("baseDensityValue");
                        break;

                    default: break;
                }
            }
            else
            {
                // When the item is no longer hot its partner is unlocked again; this branch must
                // mirror the one above or a field stays locked.
                switch (eventArgs.Item.Name)
                {
                    case "ProcessPressureUnits":
                        _DeviceWidget.EnableItem("ProcessPressure"); 
                        break;
                    case "ProcessPressure":
                        _DeviceWidget.EnableItem("ProcessPressureUnits"); 
                        break;
                    case "BasePressureUnits":
                        _DeviceWidget.EnableItem("BasePressure"); 
                        break;
                    case "BasePressure":
                        _DeviceWidget.EnableItem("BasePressureUnits");
                        break;
                    case "FixedProcessTemperatureUnits":
                        _DeviceWidget.EnableItem("FixedProcessTemperature"); 
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                        break;
                    case "BaseTemperatureUnits":
                        _DeviceWidget.EnableItem("BaseTemperature");
                        break;
                    case "BaseTemperature":
                        _DeviceWidget.EnableItem("BaseTemperatureUnits"); 
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                        break;
                    case "FixedProcessDensityUnits":
                        _DeviceWidget.EnableItem("FixedProcessDensity"); 
                        break;
                    case "baseDensityValue":
                        _DeviceWidget.EnableItem("baseDensityUnits");
                        break;
                    case "baseDensityUnits":
                        _DeviceWidget.EnableItem("baseDensityValue");
                        break;
                    default: break;
                }
            }
        }
    }
}
