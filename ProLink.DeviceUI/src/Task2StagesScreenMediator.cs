/*
 * Keeps the one-stage and two-stage radio buttons in step with the device's
 * DiscreteBatchNumberOfStages value. On each device value change it reads that value. When the
 * changed item's value equals it, the matching button's definition is made IsDefault and
 * AutoWrite, the other is cleared, and EnableControl checks one button and unchecks the other.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;



namespace ProLink.DeviceUI
{
    class Task2StagesScreenMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
       
        public Task2StagesScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Read afresh on every event; the handler acts only when the changed value equals this
            // stage count. Example: a count of 2 and an event value of 2 select two-stage, while
            // an event value of 0 does nothing.
            var NoOfStage = Device.ReadValue<ushort>("DiscreteBatchNumberOfStages");
            var OneStageControl = this._DeviceWidget.GetControl("OneStageDiscrete");
            var TwoStageControl = this._DeviceWidget.GetControl("TwoStageDiscrete");

            if (Convert.ToUInt16(eventArgs.Item.Value) == NoOfStage && OneStageControl != null && TwoStageControl != null)
            {
                var OneStageDiscrete = OneStageControl.Definition as RadioButtonDefinition;
                var TwoStageDiscrete = TwoStageControl.Definition as RadioButtonDefinition;

                // Values other than 1 or 2 pass the first test but leave both buttons as they are.
                if (Convert.ToUInt16(eventArgs.Item.Value) == 2)
                {
                    TwoStageDiscrete.IsDefault = TwoStageDiscrete.AutoWrite = true;
                    OneStageDiscrete.IsDefault = OneStageDiscrete.AutoWrite = false;
                    EnableControl("OneStageDiscrete", false);
                    EnableControl("TwoStageDiscrete", true);
                }
                else if (Convert.ToUInt16(eventArgs.Item.Value) == 1)
                {
                    TwoStageDiscrete.IsDefault = TwoStageDiscrete.AutoWrite = false;
                    OneStageDiscrete.IsDefault = OneStageDiscrete.AutoWrite = true;
                    EnableControl("OneStageDiscrete", true);
                    EnableControl("TwoStageDiscrete", false);
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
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
