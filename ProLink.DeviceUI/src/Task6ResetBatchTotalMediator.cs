/*
 * Keeps the Yes and No radio buttons for reset-on-start in step with the device's
 * EnableDiscreteBatchResetOnStart value. On each device value change it reads that value and
 * writes it straight back to the device. When the changed item's value equals it, 1 makes Yes the
 * default, auto-written and checked button, and 0 does the same for No. The other button is
 * cleared and unchecked through EnableControl.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;



namespace ProLink.DeviceUI
{
    class Task6ResetBatchTotalMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {

        #region Constructor

        public Task6ResetBatchTotalMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            var ResetBatchTotal = this.Device.ReadValue<ushort>("EnableDiscreteBatchResetOnStart");

            // Writes back the value just read, unchanged, on every device value change; whatever
            // Write returns is discarded.
            this.Device.Write("EnableDiscreteBatchResetOnStart",ResetBatchTotal);

            var NoControl = this._DeviceWidget.GetControl("No");
            var YesControl = this._DeviceWidget.GetControl("Yes");

            // Acts only when the event value equals the value read; values other than 0 or 1 leave
            // both buttons unchanged.
            if (Convert.ToUInt16(eventArgs.Item.Value) == ResetBatchTotal && NoControl != null && YesControl != null)
            {
                var No = NoControl.Definition as RadioButtonDefinition;
                var Yes = YesControl.Definition as RadioButtonDefinition;

                if (Convert.ToUInt16(eventArgs.Item.Value) == 1)
                {
                    Yes.IsDefault =  Yes.AutoWrite = true;
                    No.IsDefault = No.AutoWrite = false;                    
                    EnableControl("No", false);
                    EnableControl("Yes", true);
                }
                else if (Convert.ToUInt16(eventArgs.Item.Value) == 0)
                {   
                    Yes.IsDefault = Yes.AutoWrite = false;
                    No.IsDefault = No.AutoWrite = true;
                    EnableControl("No", true);
                    EnableControl("Yes", false);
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
