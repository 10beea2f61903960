/*
 * Shows a draggable window listing features that are licensed only temporarily on a device, with a
 * message carrying the expiration value. The device constructor fills the labels from the device's
 * resource provider, builds the list from pairs of feature flags, and focuses the window once it
 * loads. Both the OK button and the close button record Ok in _dialog and close the window.
 */
namespace ProLink.Controls
{
    #region Imports ...
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ProLink.Core;
    using ProLink.Core.Client;
    using System.Collections.Generic;
    using ProLink.MessageBox;
    #endregion
    /// <summary>
    /// Interaction logic for ProLinkPopupWindow.xaml
    /// </summary>
    public partial class ProLinkPopupWindow : Window
    {
        /// <summary>
        /// Set to Ok by either button; if the window closes any other way it keeps its default
        /// value.
        /// </summary>
        public MessageBoxButtons _dialog;
        /// <summary>
        /// Only the ClientNDDADevice constructor sets this, so ApplyLabels and ShowFeatureList need
        /// that constructor.
        /// </summary>
        private ClientNDDADevice Device;
        /// <summary>
        /// Set true whenever a feature is listed and never reset, so on one instance it stays true
        /// after any call that found one.
        /// </summary>
        private bool _licensed = false;
        #region Constructor
        /// <summary>
        /// Leaves Device unset, so no labels or list are filled.
        /// </summary>
        public ProLinkPopupWindow()
        {
            this.InitializeComponent();
        }

        public ProLinkPopupWindow(ClientNDDADevice ClientDevice)
        {
            this.InitializeComponent();
            this.Device = ClientDevice;
            ApplyLabels();
            ShowFeatureList();
            // Focus is deferred to Loaded so the window takes keyboard focus once it is shown.
            this.Loaded += ProLinkPopupWindow_Loaded;
        }
        #endregion
        #region private methods ...
        private void ProLinkPopupWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.Focus();
        }
        /// <summary>
        /// Each feature is listed when its temporary flag is on and its permanent flag is off, and
        /// some also depend on the device type code. The localized names are shown as bullet items,
        /// and the method returns whether anything was listed in this call or an earlier one.
        /// </summary>
        public bool ShowFeatureList()
        {
            // Collects localized names in the order the checks below run, so channels A to E come
            // first.
            List<string> ChannelMaxFeatures = new List<string>();
            if (Device.IsFeatureEnabled("IsChannelATemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsChannelAPermanentlyLicensed"))
            {
                // Channels A, B and C are skipped for type codes 72 and 73.
                if ((this.Device.Identity.DeviceTypeCode != 72) && (this.Device.Identity.DeviceTypeCode != 73))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("ChannelA"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsChannelBTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsChannelBPermanentlyLicensed"))
            {
                if ((this.Device.Identity.DeviceTypeCode != 72) && (this.Device.Identity.DeviceTypeCode != 73))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("ChannelB"));
                    _licensed = true;
                }
            }
            if (Device.IsFeatureEnabled("IsChannelCTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsChannelCPermanentlyLicensed"))
            {
                if ((this.Device.Identity.DeviceTypeCode != 72) && (this.Device.Identity.DeviceTypeCode != 73))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("ChannelC"));
                    _licensed = true;
                }
            }
            if (Device.IsFeatureEnabled("IsChannelDTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsChannelDPermanentlyLicensed"))
            {
                // Channels D and E are also skipped for 74, in addition to 72 and 73.
                if ((this.Device.Identity.DeviceTypeCode != 72) && (this.Device.Identity.DeviceTypeCode != 73) && (this.Device.Identity.DeviceTypeCode != 74))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("ChannelD"));
                    _licensed = true;
                }
            }
            if (Device.IsFeatureEnabled("IsChannelETemporarlyLicensed") &&
                !Device.IsFeatureEnabled("IsChannelEPermanentlyLicensed"))
            {
                if ((this.Device.Identity.DeviceTypeCode != 72) && (this.Device.Identity.DeviceTypeCode != 73) && (this.Device.Identity.DeviceTypeCode != 74))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("ChannelE"));
                    _licensed = true;
                }
            }
            // API, CM curve, historian download, meter verification and fast fill have no device
            // type check.
            if (Device.IsFeatureEnabled("IsAPITemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsAPIPermanentlyLicensed"))
            {
                ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("APIReferral"));
                _licensed = true;
            }

            if (Device.IsFeatureEnabled("IsDiscreteBatchTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsDiscreteBatchPermanentlyLicensed"))
            {
                // Discrete batch and custody transfer are skipped only for type code 73.
                if (this.Device.Identity.DeviceTypeCode != 73)
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("Batcher"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsCMTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsCMPermanentlyLicensed"))
            {
                ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("CMCurveScreen"));
                _licensed = true;
            }

            if (Device.IsFeatureEnabled("IsFuelEfficiencyTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsFuelEfficiencyPermanentlyLicensed"))
            {
                // Fuel efficiency and SIL use the same 72 and 73 exclusion as channels A to C.
                if ((this.Device.Identity.DeviceTypeCode != 72) && (this.Device.Identity.DeviceTypeCode != 73))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("FuelEfficiencyFeature"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsHistorianDownloadTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsHistorianDownloadPermanentlyLicensed"))
            {
                ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("HistorianDownloadFeature"));
                _licensed = true;
            }

            if (Device.IsFeatureEnabled("IsMeterVerificationTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsMeterVerificationPermanentlyLicensed"))
            {
                ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("MeterVerificationWidget"));
                _licensed = true;
            }

            if (Device.IsFeatureEnabled("IsSILTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsSILPermanentlyLicensed"))
            {
                if ((this.Device.Identity.DeviceTypeCode != 73) && (this.Device.Identity.DeviceTypeCode != 72))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("SILFeature"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsCustodyTransferTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsCustodyTransferPermanentlyLicensed"))
            {
                if (this.Device.Identity.DeviceTypeCode != 73)
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("CustodyTransferFeature"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsGasLinearizationTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsGasLinearizationPermanentlyLicensed"))
            {
                // Gas linearization is the only feature excluded for 71 and 75.
                if ((this.Device.Identity.DeviceTypeCode != 71) && (this.Device.Identity.DeviceTypeCode != 75))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("GasLinearizationFeature"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsMarineBunkerTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsMarineBunkerPermanentlyLicensed"))
            {
                // Marine bunkering is listed only for type code 70, and wet gas measurement only
                // for 70 or 72.
                if (this.Device.Identity.DeviceTypeCode == 70)
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("MarineBunkeringFeature"));
                    _licensed = true;
                }
            }
            if (Device.IsFeatureEnabled("IsWetGasMeasurementTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsWetGasMeasurementPermanentlyLicensed"))
            {
                if ((this.Device.Identity.DeviceTypeCode == 70) ||
                    (this.Device.Identity.DeviceTypeCode == 72))
                {
                    ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("WetGasMeasurement"));
                    _licensed = true;
                }
            }

            if (Device.IsFeatureEnabled("IsFastFillTemporarlyLicensed") &&
               !Device.IsFeatureEnabled("IsFastFillFeaturePermanentlyLicensed"))
            {
                ChannelMaxFeatures.Add(Device.Context.ResourceProvider.GetString("FastFill"));
                _licensed = true;
            }

            // Each name becomes a ListBoxItem holding a wrapping TextBlock prefixed with a bullet,
            // so long names wrap instead of widening the list.
            List<System.Windows.Controls.ListBoxItem> listboxItems = new List<System.Windows.Controls.ListBoxItem>();
            foreach (var string1 in ChannelMaxFeatures)
            {
                ListBoxItem newListItem = new ListBoxItem();
                newListItem.Content = new TextBlock() { Text = "• " + string1, TextWrapping = TextWrapping.Wrap};
                listboxItems.Add(newListItem);
            }
            // Replacing ItemsSource discards any list from an earlier call; an empty list shows no
            // items.
            this.lstMessages.ItemsSource = listboxItems;
            return _licensed;
        }
        private void ApplyLabels()
        {
            // The expiration value is read as an int and substituted into the localized
            // TemporaryLicensedFeatures text, which needs a {0} placeholder for the value to
            // appear.
            int min = Device.ReadValue<int>("ExpirationTimeStamp");
            String temporarylicenssMsg = string.Format(Device.Context.ResourceProvider.GetString("TemporaryLicensedFeatures"), min);

            // Button text and tooltip are localized along with the message.
            this.btnOk.Content = Device.Context.ResourceProvider.GetString("ok");
            this.txtWarning.Text = temporarylicenssMsg;
            this.closeBtn.ToolTip = Device.Context.ResourceProvider.GetString("Close");
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _dialog = MessageBoxButtons.Ok;
            this.Close();
        }

        private void MouseLeftClick(object sender, MouseButtonEventArgs e)
        {
            // DragMove works only while the left mouse button is held, so this handler must be
            // attached to a left-button-down event.
            this.DragMove();
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            // Delegating gives the close button the same Ok result as the OK button.
            this.btnOk_Click(sender, e);
        }
        #endregion
    }
}
