using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Reset option codes 0 and 1 map to digital communication reset off; codes 2 and 3 map it on.
    /// </summary>
    public class TotalizerControlWMMediator2500 : WidgetMediatorBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TotalizerControlWMMediator2500" /> class.
        /// </summary>
        /// <param name="name">The unique name of the mediator.</param>
        /// <param name="dataConfiguration">The widget to which this mediator is attached.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public TotalizerControlWMMediator2500(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        #endregion

        #region Override Region

        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetResetOptions();
        }

        /// <summary>
        /// Handles the <see cref="E:DeviceValueRead" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs" /> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            SetResetOptions();
        }

        #endregion

        #region - Private Method -

        /// <summary>
        /// Enable Disable Reset Based on Code
        /// </summary>
        internal void SetResetOptions()
        {
            var byteData = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            // Any other code, including null, leaves the value unchanged.
            switch (byteData)
            {
                case "0":
                case "1":
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                    break;
                case "2":
                case "3":
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                    break;
            }
            // Derived values are dropped as hot items so they are not treated as user edits to
            // write back.
            _DeviceWidget.ClearAllHotItems();
        }
        #endregion

       
    }
    public class TotalizerControlWMBaseMediator : WidgetMediatorBase
    {
        #region Constructor
        /// <summary>
        /// The last known device value of display reset; for device type 65, which is never read, it
        /// starts as true and then follows the last value written.
        /// </summary>
        private bool resetFromDisply = true;
        /// <summary>
        /// Initializes a new instance of the <see cref="TotalizerControlWMBaseMediator" /> class.
        /// </summary>
        /// <param name="name">The unique name of the mediator.</param>
        /// <param name="dataConfiguration">The widget to which this mediator is attached.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public TotalizerControlWMBaseMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        #endregion

        #region Override Region

        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetResetOptions();
            ShoworHideContextMenuItems();
        }

        /// <summary>
        /// Handles the <see cref="E:DeviceValueRead" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs" /> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            SetResetOptions();
            // For these device types, the reset options are also applied when neither custody
            // transfer feature is enabled.
            if (Device.Identity.DeviceTypeCode == 42 ||
                Device.Identity.DeviceTypeCode == 36 ||
                Device.Identity.DeviceTypeCode == 22 ||
                Device.Identity.DeviceTypeCode == 70 ||
                Device.Identity.DeviceTypeCode == 72 ||
                Device.Identity.DeviceTypeCode == 71)
            {
                if (!Device.IsFeatureEnabled("CustodyTransfer") && !Device.IsFeatureEnabled("IsCustodyTransferFeatureLicensed"))
                {
                    SetDisplayOption();
                }
            }
            ShoworHideContextMenuItems();
        }
        #endregion
        /// <summary>
        /// Enable Disable Reset Based on Code
        /// </summary>
        internal void SetResetOptions()
        {
            if (Device.IsFeatureSetMatch("CustodyTransfer") || Device.IsFeatureSetMatch("IsCustodyTransferFeatureLicensed"))
            {
                // The low bit of the option code gives display reset and the high bit gives
                // digital communication reset. Example: 2 gives display off and digital on.
                var optionCode = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
                if (Device.Identity.DeviceTypeCode != 65)
                {
                    resetFromDisply = Device.ReadValue<bool>("EnableDisplayTotalizerReset");
                }
                switch (optionCode)
                {
                    case "0":
                        WriteDisplayTotalizerReset(false);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        break;
                    case "1":
                        WriteDisplayTotalizerReset(true);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                        break;
                    case "2":
                        WriteDisplayTotalizerReset(false);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                    case "3":
                        WriteDisplayTotalizerReset(true);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                        _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                        break;
                }
            }
            _DeviceWidget.ClearAllHotItems();
        }

        internal void SetDisplayOption()
        {
            var optionCode = Device.ReadValue<string>("TotalizerResetOptionCode_CT");
            if (Device.Identity.DeviceTypeCode != 65)
            {
                resetFromDisply = Device.ReadValue<bool>("EnableDisplayTotalizerReset");
            }
            switch (optionCode)
            {
                case "0":
                    WriteDisplayTotalizerReset(false);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                    break;
                case "1":
                    WriteDisplayTotalizerReset(true);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 0);
                    break;
                case "2":
                    WriteDisplayTotalizerReset(false);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 0);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                    break;
                case "3":
                    WriteDisplayTotalizerReset(true);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetCT", 1);
                    _DeviceWidget.SetValue("EnableDisplayTotalizerResetViaDigitalcommunication", 1);
                    break;
            }
            _DeviceWidget.ClearAllHotItems();       
        }

        /// <summary>
        /// Writes back the display totalizer reset.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        private void WriteDisplayTotalizerReset(bool value)
        {
            // Designs are not in place to get value/formula with write protection enabled
            // Hence writing back the values with in the scope so no write protection error
            var dataItemDefinition = Device.GetDataItemDefinition("EnableDisplayTotalizerReset");
            // Writes to the device only when the value differs from the last read value, which
            // avoids repeated writes on every change event.
            if (dataItemDefinition != null && resetFromDisply != value)
            {
                Device.Write("EnableDisplayTotalizerReset", value);
                resetFromDisply = value;
            }
        }

        /// <summary>
        /// To Show Or Hide the Context Menu
        /// </summary>
        private void ShoworHideContextMenuItems()
        {
            // Modes 1 and 2 show the security menu items; any other mode hides them.
            var passwordPersist = Device.ReadValue<int>("OfflineMenuSecurtiy");

            var controlTotalizersContextMenuSecurity = _DeviceWidget.GetControl("TotalizersContextMenuSecurity");
            var controlTotalizersContextMenuPasswordty = _DeviceWidget.GetControl("TotalizersContextMenuPassword");
            if (controlTotalizersContextMenuSecurity != null && controlTotalizersContextMenuPasswordty != null)
            {
                if (passwordPersist == 1 || passwordPersist == 2)
                {
                    _DeviceWidget.ShowControl(controlTotalizersContextMenuSecurity);
                    _DeviceWidget.ShowControl(controlTotalizersContextMenuPasswordty);
                }
                else
                {
                    _DeviceWidget.HideControl(controlTotalizersContextMenuSecurity);
                    _DeviceWidget.HideControl(controlTotalizersContextMenuPasswordty);
                }
            }
            else if (Device.Identity.DeviceTypeCode == 71 && controlTotalizersContextMenuSecurity != null)
            {
                if (passwordPersist == 1 || passwordPersist == 2)
                {
                    _DeviceWidget.ShowControl(controlTotalizersContextMenuSecurity);
                }
                else
                {
                    _DeviceWidget.HideControl(controlTotalizersContextMenuSecurity);
                }
            }
        }
    }

}
