/*
 * Keeps the percent-target and quantity radio buttons in step with the device's
 * DiscreteBatchConfigurePresetsBy value. On each device value change it reads that value and acts
 * only when the changed item's value equals it. A value of 0 makes PercentTarget the default,
 * auto-written and checked button, while 1 does the same for Quantity; the other button is cleared
 * and unchecked through EnableControl.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;



namespace ProLink.DeviceUI
{
    class Task5SelectDeliveryScreenMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
        
        public Task5SelectDeliveryScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Read afresh on each event and used as a filter. Example: a stored value of 1 and an
            // event value of 1 select Quantity, while an event value of 0 does nothing.
            var Percent = Device.ReadValue<ushort>("DiscreteBatchConfigurePresetsBy");
            var PercentControl = this._DeviceWidget.GetControl("PercentTarget");
            var QuantityControl = this._DeviceWidget.GetControl("Quantity");

            if (Convert.ToUInt16(eventArgs.Item.Value) == Percent && PercentControl != null && QuantityControl != null)
            {
                var PercentTarget = PercentControl.Definition as RadioButtonDefinition;
                var QuantityTarget = QuantityControl.Definition as RadioButtonDefinition;

                // Values other than 0 or 1 pass the first test but leave both buttons unchanged.
                if (Convert.ToUInt16(eventArgs.Item.Value) == 0)
                {
                    PercentTarget.IsDefault = PercentTarget.AutoWrite = true;
                    QuantityTarget.IsDefault = QuantityTarget.AutoWrite = false;
                    EnableControl("PercentTarget", true);
                    EnableControl("Quantity", false);
                }
                else if (Convert.ToUInt16(eventArgs.Item.Value) == 1)
                {
                    PercentTarget.IsDefault = PercentTarget.AutoWrite = false;
                    QuantityTarget.IsDefault = QuantityTarget.AutoWrite = true;
                    EnableControl("PercentTarget", false);
                    EnableControl("Quantity", true);
                }
            }
        }
        /// <summary>
        /// Sets the radio button's checked state to the given flag; a missing control is skipped.
        /// </summary>
        private void EnableControl(string itemName, bool enable)
        {
            IProLinkControl control = _DeviceWidget.GetControl(itemName);

            if (control != null)
            {
                (control as ProLink.Controls.ProLinkRadioButton).SetProLinkRadioButtonChecked(enable);
            }
        }
        #endregion Constructor
    }
}
