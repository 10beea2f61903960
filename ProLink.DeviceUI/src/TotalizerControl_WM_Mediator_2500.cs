/*
 * Derives the EnableDisplayTotalizerResetViaDigitalcommunication item from the device's
 * TotalizerResetOptionCode_CT value. This runs once at subscription and again on every device
 * value change. Codes 0 and 1 set the item to 0, and codes 2 and 3 set it to 1. Any other code,
 * including null, leaves it unchanged.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class TotalizerControl_WM_Mediator_2500 : WidgetMediatorBase, IWidgetMediator
    {

        #region Constructors

        public TotalizerControl_WM_Mediator_2500(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region Protected MLT methods

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            this.SetResetOptions();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Runs again after a change to any device item, not only the reset option code.
            this.SetResetOptions();
        }

        internal void SetResetOptions()
        {
            // The code is read from the device and matched as a string, so a code held as text
            // such as "2" selects the second branch.
            string TotalizerResetOption = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            switch (TotalizerResetOption)
            {
                case "0":
                case "1":
                    {
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        break;
                    }
                case "2":
                case "3":
                    {
                        this._DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                    }
            }
            //when the preview configuration is done, the value changes were showing as hot
            this._DeviceWidget.ClearAllHotItems();
        }
    }
    #endregion
}
