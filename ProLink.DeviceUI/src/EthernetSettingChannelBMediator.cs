/*
 * Locks or unlocks the channel B port 2 speed and duplex items according to the AutoNegotiate_B
 * setting, re-evaluating after each item read and each device value change.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class EthernetSettingChannelBMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
        public EthernetSettingChannelBMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Overridden Methods
        
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetControlValues();
        }
        
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            SetControlValues();
        }
        
        #endregion
        #region Private Methods
        
        /// <summary>
        /// When AutoNegotiate_B converts to true, both items are disabled, but only if both exist
        /// and hold values; when it converts to false, both are enabled. A missing AutoNegotiate_B
        /// item or a null value leaves the items unchanged.
        /// </summary>
        private void SetControlValues()
        {
            DataItem autoNegotiateB = _DeviceWidget.GetItem("AutoNegotiate_B");
            DataItem chbPortSpeed = _DeviceWidget.GetItem("ChannelB_Port2_Speed");
            DataItem chbPortDuplex = _DeviceWidget.GetItem("ChannelB_Port2_Duplex");

            if (autoNegotiateB != null && autoNegotiateB.Value != null)
            {
                // Convert.ToBoolean turns the stored value into the switch state, so a string
                // "True" or a nonzero number counts as on.
                if (System.Convert.ToBoolean(autoNegotiateB.Value))
                {
                    if (chbPortSpeed != null && chbPortSpeed.Value != null && chbPortDuplex != null && chbPortDuplex.Value != null)
                    {
                        chbPortSpeed.Enabled = false;
                        chbPortDuplex.Enabled = false;
                    }
                }
                else
                {
                    chbPortSpeed.Enabled = true;
                    chbPortDuplex.Enabled = true;
                }
            }
        }


        #endregion
    }
}
