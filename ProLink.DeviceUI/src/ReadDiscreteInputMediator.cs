/*
 * Shows each of two discrete-input status controls only when the device reports the matching
 * channel feature. The visibility is reapplied after every item read and after every device value
 * change.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    internal class ReadDiscreteInputMediator : WidgetMediatorBase, IWidgetMediator,IDisposable
    {

        #region Constructor
        public ReadDiscreteInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Method
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnableorDisablestatus();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            EnableorDisablestatus();
        }

        /// <summary>
        /// Each control is looked up by name and skipped when the widget does not define it; one
        /// local variable is reused for both lookups.
        /// </summary>
        private void EnableorDisablestatus()
        {
            IProLinkControl device_DiscreteInput1Status = this._DeviceWidget.GetControl("0_DiscreteInput1Status");

            if (device_DiscreteInput1Status != null)
            {
                // IsChannelCDiscreteInput governs 0_DiscreteInput1Status, and
                // IsChannelDSecondaryDiscreteInput governs 1_DiscreteInput2Status below.
                if (this.Device.IsFeatureEnabled("IsChannelCDiscreteInput"))
                {
                    device_DiscreteInput1Status.Visible = true;
                }
                else
                {
                    device_DiscreteInput1Status.Visible = false;
                }
            }

            device_DiscreteInput1Status = this._DeviceWidget.GetControl("1_DiscreteInput2Status");

            if (device_DiscreteInput1Status != null)
            {
                if (this.Device.IsFeatureEnabled("IsChannelDSecondaryDiscreteInput"))
                {
                    device_DiscreteInput1Status.Visible = true;
                }
                else
                {
                    device_DiscreteInput1Status.Visible = false;
                }
            }
        }

        #endregion
    }
}
