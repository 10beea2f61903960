/*
 * Keeps two totalizer reset switches in the widget in line with the custody-transfer reset option
 * stored on the device. SetResetOptions runs both before and after each item read, and does
 * nothing unless the CustodyTransfer feature is enabled. It reads the option code and, when the
 * device defines it, the display reset switch. It then sets the display and digital communication
 * switches from the option, sometimes writing the device display switch first.
 */
using log4net;
using NLog;
using ProLink.DataEntityLibrary;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class TotalizerControlWandMMediator : WidgetMediatorBase
    {
        #region Public Methods
        public TotalizerControlWandMMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        #endregion Public Methods

        #region Internal Methods
        internal void SetResetOptions()
        {

            if (Device.IsFeatureEnabled("CustodyTransfer"))
            {
                bool resetDisplaySwitchValue;
                string resetOption = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
                // When the device lacks this item, the switch is treated as on, so options 1 and 3
                // make no device write.
                DataItemDefinition definition =Device.GetDataItemDefinition("EnableDisplayTotalizerReset");
                if(definition!= null)   
                {
                      resetDisplaySwitchValue =  Device.ReadValue<bool>("EnableDisplayTotalizerReset");
                    }
                else
                {
                    resetDisplaySwitchValue = true;
                }
                // A null option leaves both widget switches unchanged.
                if (resetOption == null)
                    return;
                // An option string other than "0" to "3" matches no case and leaves both switches
                // as they were.
                switch (resetOption)
                {
                    case "0":
                        // Disable Display reset, Disable Hart reset
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        return;
                    case "1":
                        // Enable Display reset, Disable Hart reset
                        if (resetDisplaySwitchValue)
                        {

                            _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                        }
                        else
                        {
                            // If the option enables display reset but the device switch reads
                            // false, 1 is written to the device before the widget switch is set.
                            // The write's status is not checked.
                            Device.Write("EnableDisplayTotalizerReset", 1);
                             _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                            
                        }                   
                       
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        return;
                    case "2":
                        // Disable Display reset, Enable Digital communication reset
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                    case "3": // Both Enabled
                         if (resetDisplaySwitchValue)
                        {

                            _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                        }
                        else
                        {
                            Device.Write("EnableDisplayTotalizerReset", 1);
                             _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                            
                        }                   
                       
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                }
            }

        }


        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // The values are read straight from the device, so this does not depend on the
            // widget's own read.
            SetResetOptions();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Running again after the base read handling makes the option-derived values the last
            // ones set on both switches.
            SetResetOptions();

        }

        #endregion Internal Methods


    }
}
