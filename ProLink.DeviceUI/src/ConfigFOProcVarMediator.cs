/*
 * Manages a frequency output process variable screen. After each read it enables or disables the
 * variable and unit items by device type code. When the user changes a polarity choice, it swaps
 * which of two polarity controls is visible. InitializeSubscription only defers to the base class,
 * and hot items from the screen are cleared after every read.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class ConfigFOProcVarMediator : WidgetMediatorBase
    {
        public ConfigFOProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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

            this.Customize();

            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        private void Customize()
        {
            // Type codes 37, 39 and 41 get both items disabled. Any other code re-enables them, so
            // a disable from an earlier read does not persist.
            if (Device.Identity.DeviceTypeCode == 37 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 41)
            {
                _DeviceWidget.DisableItem("FreqPulseOutputVariableCode");
                _DeviceWidget.DisableItem("FreqPulseOutputVariableUnitCode");
            }
            else
            {
                this._DeviceWidget.EnableItem("FreqPulseOutputVariableCode");
                this._DeviceWidget.EnableItem("FreqPulseOutputVariableUnitCode");

            }
        }
        /// <summary>
        /// Only the ActiveHigh and ActiveLow items are handled, and a null value is ignored. The
        /// two mirror each other: ActiveHigh true or ActiveLow false shows the On control and hides
        /// Off, while ActiveHigh false or ActiveLow true shows Off and hides On.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            if (eventArgs.Item.Name == "ActiveHigh" && eventArgs.Item.Value != null)
            {
                // Convert.ToBoolean accepts booleans, numbers and the strings true or false; a
                // nonzero number counts as true.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOff");
                    this._DeviceWidget.HideControl(__currentform);

                    __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOn");
                    this._DeviceWidget.ShowControl(__currentform);
                }
                else
                {
                    IProLinkControl __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOff");

                    this._DeviceWidget.ShowControl(__currentform);

                    __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOn");
                    this._DeviceWidget.HideControl(__currentform);
                }
            }

            if (eventArgs.Item.Name == "ActiveLow" && eventArgs.Item.Value != null)
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOff");

                    this._DeviceWidget.ShowControl(__currentform);

                    __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOn");
                    this._DeviceWidget.HideControl(__currentform);
                }
                else
                {
                    IProLinkControl __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOff");
                    this._DeviceWidget.HideControl(__currentform);

                    __currentform = this._DeviceWidget.GetControl("FrequencyOutputPolarityOn");
                    this._DeviceWidget.ShowControl(__currentform);
                }
            }
        }
    }
}
