/*
 * Mediates a fixed-pressure widget inside the Task8ConfigureIOWizard. ProcessPressure and
 * ProcessPressureUnits are locked against each other while one holds an unsent edit. The wizard's
 * buttons are switched through SetButtonState, which acts only while this widget is the wizard's
 * active page. A device-side change to the units clears any pending ProcessPressure edit and
 * refreshes the widget.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using NLog;

namespace Pelvato.Device
{
    public class PressureModeFixedWidgetMediator : WidgetMediatorBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PressureModeFixedWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void BeforeReadItems(ProLink.Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Only the widget named PressureModeFixedWidget resets the wizard buttons before a
            // read; any other widget using this mediator skips it.
            if (_DeviceWidget.Name == "PressureModeFixedWidget")
            {
                SetButtonState(false);
            }

        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Editing the units goes through EnableDisableControl, which also puts the wizard
            // buttons in their true state. Editing the pressure value only locks the units.
            if(eventArgs.Item.IsHot)
            {
                //if any control modified
               if (eventArgs.Item.Name == "ProcessPressureUnits")
               {
                    //Enable/Disable the controls accordingly
                    EnableDisableControl(eventArgs.Item.Name, true);
                }
                else if (eventArgs.Item.Name == "ProcessPressure")
                {
                     _DeviceWidget.DisableItem("ProcessPressureUnits");
               }
            }
            else
            {
                 if (eventArgs.Item.Name == "ProcessPressure")
                 {
                     _DeviceWidget.EnableItem("ProcessPressureUnits");
                 }
                 else
                 {
                     // Any other item that stops being hot, not only the units, re-enables both
                     // entries and puts the wizard buttons in their false state.
                     EnableDisableControl(eventArgs.Item.Name, false);
                 }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            try
            {
                if (eventArgs.Item.Name == "ProcessPressureUnits")
                {
                    // RefreshDependentItem clears a pending ProcessPressure edit before refreshing
                    // the widget.
                    RefreshDependentItem("ProcessPressure");
                }
                else if (eventArgs.Item.Name == "ProcessPressure")
                {
                    _DeviceWidget.EnableItem("ProcessPressureUnits");
                }
                   
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in PressureModeFixedWidgetMediator:: DeviceValueChanged(): "+ ex.Message);
            }
            // This sits after the try block, so the buttons are reset even when the handling above
            // threw and was logged.
            SetButtonState(false);
        }
        public void SetButtonState(bool value)
        {

            IDeviceWidget wizardWidget = Device.Context.GetWidget("Task8ConfigureIOWizard");
            if (wizardWidget != null)
            {
                WizardWidget widgetWizard = wizardWidget.Widget as WizardWidget;
                // Nothing happens unless the wizard exists, is a WizardWidget and shows this
                // widget's definition as its active page. true passes (false, false, false); false
                // passes (true, false, true).
                if (widgetWizard != null && widgetWizard.GetActiveWidegt() == this._DeviceWidget.Definition.Name)
                {
                    if (value)
                    {
                        widgetWizard.SetButtonState(false, false, false);
                    }
                    else
                    {
                        widgetWizard.SetButtonState(true, false, true);
                    }
                }
            }


        }
        public void EnableDisableControl(string controlName, bool value)
        {
            string[] widgetArray = { "ProcessPressureUnits", "ProcessPressure" };

            if (value) 
            {
                //Disable the next button
                SetButtonState(true); 

            }
            else
            {
                //Enable the Next button
                SetButtonState(false);
            }

            // With value true, every entry except controlName is disabled and controlName itself
            // is enabled; with false, both are enabled. For example, ProcessPressureUnits with
            // true leaves only the units editable.
            foreach (string element in widgetArray)
            {
                if (controlName != element && value)
                {
                    _DeviceWidget.DisableItem(element);
                }
                else
                {
                    _DeviceWidget.EnableItem(element);
                }
            }
        }
        public void RefreshDependentItem(string itemName)
        {
            // Clear the hot status of the associated item
            DataItem item = this._DeviceWidget.GetItem(itemName);
            // A missing item is skipped, but the refresh below is still started.
            if (item != null && item.IsHot)
            {
                this._DeviceWidget.ClearHotItem(itemName);
            }

            //refresh the widget
            this._DeviceWidget.RefreshAsync();

        }
    }
}
