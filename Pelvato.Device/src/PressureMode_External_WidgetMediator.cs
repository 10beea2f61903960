/*
 * Wires the external-pressure wizard page to the device and the wizard buttons. After a load the
 * buttons are reset and visibility follows the measurement type stored on the device. Device
 * updates keep the external value read-only, adjust visibility, reset the buttons and refresh a
 * stale atmospheric value. User edits go through a pending/not-pending split into one shared lock
 * routine: while an item has a pending edit, the page's other items and the wizard's buttons are
 * locked, and they are unlocked once no edit is pending. Button changes take effect only while
 * this widget is the wizard's active page.
 */
using System;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using  NLog;

namespace Pelvato.Device
{
    /// <summary>
    /// Mediator for the external-pressure page. Atmospheric fields appear only for measurement type
    /// 1, which replaces the absolute units item.
    /// </summary>
    public class PressureMode_External_WidgetMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Used only to record exceptions caught in DeviceValueChanged, which are logged and then
        /// dropped.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public PressureMode_External_WidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The reset depends on this widget's runtime name. SetButtonState also requires this
            // widget's definition to be the wizard's active page.
            if (_DeviceWidget.Name == "PressureMode_External_Widget")
            {
                // false gives the buttons (true, false, true): the first and third are enabled and
                // the middle one is disabled.
                SetButtonState(false);
            }

            // Read from the device, not the widget, so visibility after a load reflects the stored
            // type and not a pending edit.
            if (Device.ReadValue<int>("PressureMeasurementType") == 1)
            {
                _DeviceWidget.ShowItem("AtmosphericPressure");
                _DeviceWidget.ShowItem("AtmosphericPressureUnit");
                _DeviceWidget.HideItem("AbsolutePressureUnits");
            }
            else
            {
                _DeviceWidget.HideItem("AtmosphericPressure");
                _DeviceWidget.HideItem("AtmosphericPressureUnit");
                _DeviceWidget.ShowItem("AbsolutePressureUnits");
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
           
            // The external pressure value is kept read-only on every device update.
            _DeviceWidget.DisableItem("ExternalPressureValue");

            if (eventArgs.Item.Name == "PressureMeasurementType")
            {
                // A null value converts to 0, so it takes the else branch and hides the
                // atmospheric items.
                if (Convert.ToInt32(eventArgs.Item.Value) == 1)
                {
                    _DeviceWidget.ShowItem("AtmosphericPressure");
                    _DeviceWidget.ShowItem("AtmosphericPressureUnit");
                    _DeviceWidget.HideItem("AbsolutePressureUnits");
                }
                else
                {
                    // Unlike the load path, absolute units are not shown here; they only reappear
                    // on the next read or user edit.
                    _DeviceWidget.HideItem("AtmosphericPressure");
                    _DeviceWidget.HideItem("AtmosphericPressureUnit");
                }
            }
            // Called before the try block, so buttons are reset even if the refresh below throws.
            SetButtonState(false);          

            // Only the atmospheric refresh and unlock are guarded, so an exception there is logged
            // and the update carries on.
            try
            {
                if (eventArgs.Item.Name == "AtmosphericPressureUnit")
                {
                    // New atmospheric units make a pending atmospheric value stale, so its hot
                    // state is cleared and the widget is refreshed.
                    RefreshDependentItem("AtmosphericPressure");
                }
                else if(eventArgs.Item.Name == "AtmosphericPressure")
                {
                    // Releases the lock that EnableDisableControl placed on the units while the
                    // atmospheric value was pending.
                    _DeviceWidget.EnableItem("AtmosphericPressureUnit");                  
                }               
            }
            catch(Exception ex)
            {
                log.Error("Exception captured in PressureMode_External_WidgetMediator:: DeviceValueChanged(): " + ex.Message);
            }
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Only one of these two acts, because they test opposite values of IsHot.
            IsHotItem(eventArgs);
            IsNotHotItem(eventArgs);
        }
        /// <summary>
        /// Only these five items take the lock. A pending edit on StaleDataDetection or
        /// AtmosphericPressure changes nothing here. For example, editing PressureUnitName disables
        /// the other six items and sets every wizard button to false.
        /// </summary>
        private void IsHotItem(DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "PressureUnitName":
                        {
                            EnableDisableControl(eventArgs.Item.Name, true);
                            break;
                        }
                    case "PressureMeasurementType":
                        {
                            // The lock is taken before visibility changes. Visibility follows the
                            // pending value, so picking 1 shows the atmospheric items before
                            // anything is written.
                            EnableDisableControl(eventArgs.Item.Name, true);
                            // An empty or null value is skipped so Convert.ToInt32 is not applied
                            // to it.
                            if (eventArgs.Item.Value != null && !string.IsNullOrEmpty(eventArgs.Item.Value.ToString()))
                            {
                                ShowOrHideP_Mode(Convert.ToInt32(eventArgs.Item.Value));
                            }
                            break;
                        }
                    case "AtmosphericPressureUnit":
                        {
                            EnableDisableControl(eventArgs.Item.Name, true);
                            break;
                        }
                    case "AbsolutePressureUnits":
                        {
                            EnableDisableControl(eventArgs.Item.Name, true);
                            break;
                        }
                    case "ExternalPressureSource":
                        {
                            EnableDisableControl(eventArgs.Item.Name, true);
                            break ;
                        }

                }
            }
        }
        /// <summary>
        /// When any of these items stops being hot, all seven items are enabled and the buttons are
        /// restored, whichever item it was.
        /// </summary>
        private void IsNotHotItem(DataItemEventArgs eventArgs)
        {
            if (!eventArgs.Item.IsHot)
            {
                switch (eventArgs.Item.Name)
                {
                    case "PressureUnitName":
                        {
                           EnableDisableControl(eventArgs.Item.Name, false);                           
                            break;
                        }
                    case "PressureMeasurementType":
                        {
                           EnableDisableControl(eventArgs.Item.Name, false);
                            if (eventArgs.Item.Value != null && !string.IsNullOrEmpty(eventArgs.Item.Value.ToString()))
                            {
                                ShowOrHideP_Mode(Convert.ToInt32(eventArgs.Item.Value));
                            }
                            break;
                        }
                    case "AtmosphericPressureUnit":
                        {
                           EnableDisableControl(eventArgs.Item.Name, false);                            
                            break;
                        }
                    case "AbsolutePressureUnits":
                        {
                          EnableDisableControl(eventArgs.Item.Name, false);                           
                            break;
                        }
                    case "ExternalPressureSource":
                        {
                            EnableDisableControl(eventArgs.Item.Name, false);                          
                            break ;
                        }

                }
            }
        }

        /// <summary>
        /// true disables all three buttons. The wizard looked up is Task8ConfigureIOWizard, and
        /// nothing happens unless it is a WizardWidget whose active page name matches this widget's
        /// definition name.
        /// </summary>
        public void SetButtonState(bool value)
        {

            IDeviceWidget wizardWidget = Device.Context.GetWidget("Task8ConfigureIOWizard");
            if (wizardWidget != null)
            {
                WizardWidget widgetWizard = wizardWidget.Widget as WizardWidget;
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
        /// <summary>
        /// With value true, ControlName stays enabled and the rest are disabled. For example,
        /// "PressureMeasurementType" leaves that item enabled and disables the other six. With
        /// value false, every item is enabled and ControlName plays no part.
        /// </summary>
        public void EnableDisableControl(string ControlName, bool value)
        {
            // All items locked by a pending edit on this page. Add any new editable item here, or
            // it will stay enabled during another item's edit.
            string[] widgetArray = { "StaleDataDetection", "PressureUnitName", "ExternalPressureSource", "PressureMeasurementType", "AtmosphericPressureUnit", "AtmosphericPressure", "AbsolutePressureUnits" };
          
            // The buttons are set before the item loop, so they change even for a ControlName that
            // is not in the list.
            if (value) //disable the next button
            {
                SetButtonState(true);              

            }
            else //Enable the Next button
            {
                SetButtonState(false);
            }

            foreach (string element in widgetArray)
            {
                if (ControlName != element && value)
                {
                    this._DeviceWidget.DisableItem(element);
                }
                else
                {
                    this._DeviceWidget.EnableItem(element);
                }
            }            
        }
        /// <summary>
        /// Clears the hot state only when the item has a pending value, so a clean item is left
        /// alone. The refresh is started in every case, even when the item is missing.
        /// </summary>
        public void RefreshDependentItem(string itemName)
        {
            // Clear the hot status of the associated item
            DataItem item = this._DeviceWidget.GetItem(itemName);
            if (item != null && item.IsHot)
            {
                this._DeviceWidget.ClearHotItem(itemName);
            }

            //refresh the widget
            this._DeviceWidget.RefreshAsync();

        }

        /// <summary>
        /// Uses the same rule as the load path, but works on the pending value from the user edit
        /// instead of the stored device value.
        /// </summary>
        private void ShowOrHideP_Mode(int value)
        {
            if (value == 1)
            {
                // A true first argument makes ShowOrHideItems show the named items; the false call
                // below hides them.
                this._DeviceWidget.ShowOrHideItems(true, "AtmosphericPressure", "AtmosphericPressureUnit");
                this._DeviceWidget.HideItem("AbsolutePressureUnits");
            }
            else
            {
                this._DeviceWidget.ShowOrHideItems(false, "AtmosphericPressure", "AtmosphericPressureUnit");
                this._DeviceWidget.ShowItem("AbsolutePressureUnits");
            }
        }
    }
}
