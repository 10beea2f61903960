/*
 * Mediates temperature properties tied to the Task3MassCompensationWizard and
 * MassCompensationTemperatureWidget. Device changes to TemperatureMode show or hide the
 * fixed-temperature, damping and sensor-failure items and the TemperatureSensor group. Device and
 * user changes both pass through EnabledDisableGroup. While a temperature selector holds an unsent
 * edit inside the wizard, the other entries are disabled and the buttons take their true state.
 * SetFlag records that lock so the false state is restored later, and Flag makes the first read
 * reset the buttons.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using Unity;
using ProLink.DataEntityLibrary;
namespace Pelvato.Device
{
    class TemperaturePropertyConfigurationMediator_8800DHR7 : WidgetMediatorBase
    {
        /// <summary>
        /// Set when a hot edit inside the wizard has put the buttons into their true state. Cleared
        /// by AfterReadItems, or by the matching not-hot event once the buttons are set back.
        /// </summary>
        private bool SetFlag;
        /// <summary>
        /// Starts true so the first AfterReadItems resets the buttons once, even when no lock was
        /// taken.
        /// </summary>
        bool Flag = true;

        public TemperaturePropertyConfigurationMediator_8800DHR7(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Either a pending lock or the first read restores the false button state. Both flags
            // are then cleared, so later reads leave the buttons alone until a new lock is taken.
            if (SetFlag || Flag)
            {
                SetButtonState(false);
                Flag = false;
                SetFlag = false;
            }

        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "TemperatureMode" && eventArgs.Item.Value != null)
            {
                // TemperatureMode 0 hides damping and sensor failure mode and shows the fixed and
                // electronics temperature items. Mode 1 shows all of those plus damping but leaves
                // TemperatureSensorFailureMode as it was. Other values change nothing here.
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    _DeviceWidget.ShowOrHideItems(false, "TemperatureDamping", "TemperatureSensorFailureMode");
                    _DeviceWidget.ShowOrHideItems(true, "FixedProcessTemperatureUnits", "FixedProcessTemperature", "ElectronicsTemperatureUnits", "temperature_value");
                }
                else if (Convert.ToInt16(eventArgs.Item.Value) == 1)
                {
                    _DeviceWidget.ShowOrHideItems(true, "FixedProcessTemperatureUnits", "FixedProcessTemperature", "ElectronicsTemperatureUnits", "temperature_value", "TemperatureDamping");
                }

            }

            // Both TemperatureMode and ActualCompensationMode decide the TemperatureSensor group,
            // so a device change to either re-evaluates it.
            if (eventArgs.Item != null && eventArgs.Item.Name != null)
            {
                if (eventArgs.Item.Name.ToString() == "TemperatureMode" || eventArgs.Item.Name.ToString() == "ActualCompensationMode")
                {
                    HideShowThermoCoupleGroup();
                }
            }
            // Device changes are run through the same enable and disable rules as user edits.
            EnabledDisableGroup(eventArgs);


        }
        /// <summary>
        /// Reads both values from the widget items, not the device; if either item is missing, null
        /// or not an integer, nothing is shown or hidden. Mode 1 with compensation 1, or
        /// compensation 3 alone, shows the group and TemperatureSensorFailureMode, e.g. mode 0 with
        /// compensation 3 still shows them.
        /// </summary>
        public void HideShowThermoCoupleGroup()
        {
           int Temperature_Mode = -1;
           int Actual_Compensation_Mode = -1;
            DataItem TemperatureMode = _DeviceWidget.GetItem("TemperatureMode");
            DataItem Actual_CompensationMode = _DeviceWidget.GetItem("ActualCompensationMode");
            if (TemperatureMode != null && TemperatureMode.Value != null && Actual_CompensationMode != null && Actual_CompensationMode.Value != null &&
                    int.TryParse(TemperatureMode.Value.ToString(), out Temperature_Mode) && int.TryParse(Actual_CompensationMode.Value.ToString(), out Actual_Compensation_Mode))
            {

                if ((Temperature_Mode == 1 && Actual_Compensation_Mode == 1) || Actual_Compensation_Mode == 3)
                {

                    this._DeviceWidget.ShowGroup("TemperatureSensor");
                  this._DeviceWidget.ShowItem("TemperatureSensorFailureMode");
                    
                }
                else
                {
                   this._DeviceWidget.HideGroup("TemperatureSensor");
                    this._DeviceWidget.HideItem("TemperatureSensorFailureMode");
                   

                }
            }
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnabledDisableGroup(eventArgs);

        }

       public void EnabledDisableGroup(DataItemEventArgs eventArgs)
       {

           // The edited item stays enabled and its dependants are disabled. Inside the wizard, any
           // one of the three selectors locks the other two plus the fixed temperature, damping
           // and sensor failure entries, and takes the button lock.
           if (eventArgs.Item.IsHot)
           {
               switch (eventArgs.Item.Name)
               {
                   case "FixedProcessTemperatureUnits":
                   case "ProcessTemperatureUnits":
                   case "TemperatureMode":
                       if (Device.Context.GetWidget("Task3MassCompensationWizard") != null)
                       {
                           if (eventArgs.Item.Name == "FixedProcessTemperatureUnits")
                           {
                               this._DeviceWidget.DisableItem("ProcessTemperatureUnits");
                               this._DeviceWidget.DisableItem("TemperatureMode");

                           }
                           else if (eventArgs.Item.Name == "ProcessTemperatureUnits")
                           {
                               this._DeviceWidget.DisableItem("FixedProcessTemperatureUnits");
                               this._DeviceWidget.DisableItem("TemperatureMode");
                           }
                           else if (eventArgs.Item.Name == "TemperatureMode")
                           {
                               this._DeviceWidget.DisableItem("ProcessTemperatureUnits");
                                this._DeviceWidget.DisableItem("FixedProcessTemperatureUnits");
                           }
                           this._DeviceWidget.DisableItem("FixedProcessTemperature");
                           this._DeviceWidget.DisableItem("TemperatureDamping");
                           this._DeviceWidget.DisableItem("TemperatureSensorFailureMode");
                           SetButtonState(true);
                           SetFlag = true;

                       }
                       else if (eventArgs.Item.Name == "FixedProcessTemperatureUnits")
                       {
                            // Outside the wizard, only the fixed temperature units lock the fixed
                            // temperature value.
                            this._DeviceWidget.DisableItem("FixedProcessTemperature");

                       }
                       break;
                   // The fixed temperature value locks its units both inside and outside the
                   // wizard.
                   case "FixedProcessTemperature":
                       this._DeviceWidget.DisableItem("FixedProcessTemperatureUnits");
                       break;
               }

           }
           // This mirrors the hot branch: the same items are enabled again once the edit is no
           // longer hot.
           if (!eventArgs.Item.IsHot)
           {
               
               switch (eventArgs.Item.Name)
               {
                   case "FixedProcessTemperatureUnits":
                   case "ProcessTemperatureUnits":
                   case "TemperatureMode":
                       if (Device.Context.GetWidget("Task3MassCompensationWizard") != null)
                       {
                           if (eventArgs.Item.Name == "FixedProcessTemperatureUnits")
                           {
                               this._DeviceWidget.EnableItem("ProcessTemperatureUnits");
                               this._DeviceWidget.EnableItem("TemperatureMode");
                           }
                           else if (eventArgs.Item.Name == "ProcessTemperatureUnits")
                           {
                               this._DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                               this._DeviceWidget.EnableItem("TemperatureMode");
                           }
                           else if (eventArgs.Item.Name == "TemperatureMode")
                           {
                               this._DeviceWidget.EnableItem("ProcessTemperatureUnits");
                               this._DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                           }
                           this._DeviceWidget.EnableItem("FixedProcessTemperature");
                           this._DeviceWidget.EnableItem("TemperatureDamping");
                           this._DeviceWidget.EnableItem("TemperatureSensorFailureMode");
                           // The buttons are restored only if this mediator took the lock, so a
                           // not-hot event without an earlier hot edit leaves them untouched.
                           if (SetFlag)
                           {
                               SetButtonState(false);
                               SetFlag = false;
                           }
                       }
                       else
                       {
                           if (eventArgs.Item.Name == "FixedProcessTemperatureUnits")
                           {
                         
                               this._DeviceWidget.EnableItem("FixedProcessTemperature");
                           }

                       }
                       break;
                   case "FixedProcessTemperature":
                       this._DeviceWidget.EnableItem("FixedProcessTemperatureUnits");
                       break;
               }


           }

      
       }
       /// <summary>
       /// Acts only when the wizard and the MassCompensationTemperatureWidget both exist, have the
       /// expected widget types, and the latter is visible.
       /// </summary>
       public void SetButtonState(bool value)
       {
           IDeviceWidget wizardWidget = Device.Context.GetWidget("Task3MassCompensationWizard");
           IDeviceWidget dateTimeWidget = Device.Context.GetWidget("MassCompensationTemperatureWidget");
           if (wizardWidget != null && dateTimeWidget != null)
           {
               WizardWidget widgetWizard = wizardWidget.Widget as WizardWidget;
               Widget widgetTemp = dateTimeWidget.Widget as Widget;
               if (widgetWizard != null && widgetTemp != null && widgetTemp.IsVisible)
               {
                   // TemperatureMode stays 0 when the item is missing, null or not a ushort, since
                   // TryParse yields 0 on failure.
                   ushort Temperature_Mode = 0;
                   DataItem temperatureMode = this._DeviceWidget.GetItem("TemperatureMode");
                   if (temperatureMode != null && temperatureMode.Value != null)
                   {
                       ushort.TryParse(temperatureMode.Value.ToString(), out Temperature_Mode);
                   }
                  

                   // true passes (false, false, false). false changes nothing while the widget has
                   // unsent changes. Otherwise it passes (false, true, false) when TemperatureMode
                   // is 1, pressure compensation is licensed or IsHart is off, and (false, false,
                   // true) in every other case.
                   if (value)
                   {
                       widgetWizard.SetButtonState(false, false, false);
                   }
                   else
                   {
                       if (!this._DeviceWidget.IsDirty)
                       {
                           if ((Temperature_Mode == 1 || Device.IsFeatureEnabled("IsPressureCompensationLicensed") || !Device.IsFeatureEnabled("IsHart")))
                           {

                               widgetWizard.SetButtonState(false, true, false);
                           }
                           else
                           {
                               widgetWizard.SetButtonState(false, false, true);
                           }
                       }

                   }
               }

           }
       }
    }
}
