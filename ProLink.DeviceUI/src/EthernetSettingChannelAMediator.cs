/*
 * Locks or unlocks the channel A port 1 speed and duplex items according to the AutoNegotiate_A
 * setting, re-evaluating after each item read and each device value change.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class EthernetSettingChannelAMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
        public EthernetSettingChannelAMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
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
        /// When AutoNegotiate_A converts to true, both items are disabled, but only if both exist
        /// and hold values; when it converts to false, both are enabled. A missing AutoNegotiate_A
        /// item or a null value leaves the items unchanged.
        /// </summary>
        private void SetControlValues()
        {
            DataItem autoNegotiateA = _DeviceWidget.GetItem("AutoNegotiate_A");
            DataItem chAPortSpeed = _DeviceWidget.GetItem("ChannelA_Port1_Speed");
            DataItem chAPortDuplex = _DeviceWidget.GetItem("ChannelA_Port1_Duplex");            

            if (autoNegotiateA != null && autoNegotiateA.Value != null)
            {
                // Convert.ToBoolean turns the stored value into the switch state, so a string
                // "True" or a nonzero number counts as on.
                if (System.Convert.ToBoolean(autoNegotiateA.Value))
                {
                    if (chAPortSpeed != null && chAPortSpeed.Value != null && chAPortDuplex != null && chAPortDuplex.Value != null)
                    {
                        chAPortSpeed.Enabled = false;
                        chAPortDuplex.Enabled = false; 
                    }
                }
                else
                {
                    chAPortSpeed.Enabled = true;
                    chAPortDuplex.Enabled = true;                    
                }
            }
        }

        #endregion
    }
}
