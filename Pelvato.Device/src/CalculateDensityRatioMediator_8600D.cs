using System;
using System.Linq;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Controls;

namespace Pelvato.Device
{
    /// <summary>
    /// Widget Mediator for 8600D model 
    /// </summary>
    internal class CalculateDensityRatioMediator_8600D : WidgetMediatorBase
    {
        /// <summary>
        /// Primary constructor
        /// </summary>
        /// <param name="name">string models the name of the mediator</param>
        /// <param name="dataConfiguration">IDeviceWidget models the user control that refreshed data</param>
        /// <param name="widgetDefinition">WidgetDefinition models the user control that refreshed data</param>
        public CalculateDensityRatioMediator_8600D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Called immediately before calls are made to read field data.
        /// <param name="itemsToReadCollection">source of the event.</param>
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // Runs the base read first, then sets the wizard buttons for this step.
            base.BeforeReadItems(itemsToReadCollection);

            // The wizard may not be open; a null widget, or one that is not a WizardWidget, leaves
            // the buttons unchanged.
            IDeviceWidget widget = Device.Context.GetWidget("SetDensityRatioWizard");
            if (widget != null)
            {
                WizardWidget wizWidget = widget.Widget as WizardWidget;
                if (wizWidget != null)
                {
                    // Before each read, Update and Next are enabled and Back is disabled, so the
                    // step can always be left.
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
            // A write ends editing, so the fixed density pair, which UserValueChanged may have
            // locked, is enabled again.
            _DeviceWidget.EnableItems(new string[] { "FixedProcessDensity", "FixedProcessDensityUnits" });
        }

        /// <summary>
        /// Called after the widget has read items from the field device.
        /// </summary>
        /// <param name="source">source of the event.</param>
        /// <param name="eventArgs">information about the event.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // These item names differ from the other density ratio mediator and must match this
            // model's definitions exactly.
            _DeviceWidget.EnableItems(new string[] { "processPress", "processPressUnits", "basePress", "basePressUnits",
                                                   "FixedProcessTemperature", "fixedProcTempUnits", "baseTemp", "baseTempUnits" });
        }

        /// <summary>
        /// Gets called after the user changes the value of the item's editor control.
        /// </summary>
        /// <param name="sender">Object that triggered the event.</param>
        /// <param name="eventArgs">Arguments detailing the item that sent the event and its value.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Each value is paired with its units; while one side holds an edited value its
            // partner is locked, so both are never changed in the same write.
            if (eventArgs.Item.IsHot)//Item.IsHot indicates if the value was read from the device and then written to the form
            {
                // The fixed process temperature value keeps its full name while its units use the
                // short name, so each side must be matched by the exact item name.
                switch (eventArgs.Item.Name)
                {
                    case "processPressUnits":
                        _DeviceWidget.DisableItem("processPress");
                        break;
                    case "processPress":
                        _DeviceWidget.DisableItem("processPressUnits");
                        break;
                    case "basePressUnits":
                        _DeviceWidget.DisableItem("basePress");
                        break;
                    case "basePress":
                        _DeviceWidget.DisableItem("basePressUnits");
                        break;
                    case "fixedProcTempUnits":
                        _DeviceWidget.DisableItem("FixedProcessTemperature");
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.DisableItem("fixedProcTempUnits");
                        break;
                    case "baseTempUnits":
                        _DeviceWidget.DisableItem("baseTemp");
                        break;
                    case "baseTemp":
                        _DeviceWidget.DisableItem("baseTempUnits");
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.DisableItem("FixedProcessDensityUnits");
                        break;
                    case "FixedProcessDensityUnits":
                        _DeviceWidget.DisableItem("FixedProcessDensity");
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
                    case "processPressUnits":
                        _DeviceWidget.EnableItem("processPress"); 
                        break;
                    case "processPress":
                        _DeviceWidget.EnableItem("processPressUnits"); 
                        break;
                    case "basePressUnits":
                        _DeviceWidget.EnableItem("basePress"); 
                        break;
                    case "basePress":
                        _DeviceWidget.EnableItem("basePressUnits");
                        break;
                    case "fixedProcTempUnits":
                        _DeviceWidget.EnableItem("FixedProcessTemperature"); 
                        break;
                    case "FixedProcessTemperature":
                        _DeviceWidget.EnableItem("fixedProcTempUnits");
                        break;
                    case "baseTempUnits":
                        _DeviceWidget.EnableItem("baseTemp");
                        break;
                    case "baseTemp":
                        _DeviceWidget.EnableItem("baseTempUnits"); 
                        break;
                    case "FixedProcessDensity":
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                        break;
                    case "FixedProcessDensityUnits":
                        _DeviceWidget.EnableItem("FixedProcessDensity"); 

                        break;
                    default: break;
                }
            }
        }
    }
}
