/*
 * Three write operations for property-grid screens share one flow. Each returns true at once when
 * both the widget's pending items and its Screen-source pending items are empty, and returns false
 * when DeathByStupidity returns false. Otherwise it drops the Screen items, writes the widget's
 * pending items, shows the device rejection message on a bad status and starts an asynchronous
 * refresh. The batcher and pressure compensation variants then, on non-HART Gen5 or FRP devices
 * whose written items set Coriolis pressure compensation to True, put the device's recommended
 * pressure correction factors into any factor still at zero. The batcher variant picks its message
 * by the discrete batch state, and the pressure variant skips the write entirely for one named
 * widget.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.MessageBox;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// The Apply of a property-grid screen: after the user confirms, writes the widget's pending
    /// items, drops the screen's own pending items, shows the rejection when the device refuses and
    /// refreshes the screen. Execute returns true when nothing is pending or the write is good.
    /// </summary>
    public class PropertyGridWriteHotItemsOperation : WriteHotItemsOperation, IOperation, IDisposable
    {
        public PropertyGridWriteHotItemsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            ItemValueCollection screenHotItems = _DeviceWidget.GetHotItemsBySource("Screen");
            // A null collection does not count as empty, so the write still goes ahead.
            if (hotItems != null && screenHotItems != null && hotItems.Count == 0 && screenHotItems.Count == 0)
                return true;
            if (!DeathByStupidity())
                return false;
            // Screen items are dropped before the write, so they are gone even when the write
            // fails.
            _DeviceWidget.ClearHotItemsBySource("Screen");
            bool isWriteSuccessful = StatusCode.IsGood(_DeviceWidget.WriteHotItems(hotItems));
            if (!isWriteSuccessful)
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
            // The refresh starts whether or not the write succeeded.
            _DeviceWidget.RefreshAsync();
            return isWriteSuccessful;
        }
    }

    /// <summary>
    /// Same flow as PropertyGridWriteHotItemsOperation, followed by the pressure correction factor
    /// step and a batcher-specific rejection message.
    /// </summary>
    public class BatcherPropertyGridWriteHotItemsOperation : WriteHotItemsOperation, IOperation, IDisposable
    {
        public BatcherPropertyGridWriteHotItemsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection ltgenWidgetHotItems = _DeviceWidget.GetHotItems();
            ItemValueCollection hotItemsBySource = _DeviceWidget.GetHotItemsBySource("Screen");
            if (ltgenWidgetHotItems != null && hotItemsBySource != null && ltgenWidgetHotItems.Count == 0 && hotItemsBySource.Count == 0)
                return true;
            if (!DeathByStupidity())
                return false;
            _DeviceWidget.ClearHotItemsBySource("Screen");
            StatusCode statusCode = StatusCode.Good;
            bool isWriteSuccessful = false;
            if (StatusCode.IsGood(_DeviceWidget.WriteHotItems(ltgenWidgetHotItems)))
            {
                isWriteSuccessful = true;
            }
            // This runs whatever the write result, but only when the written items held
            // EnableCoriolisPressureComp as "True".
            if (ltgenWidgetHotItems != null && !Device.IsFeatureEnabled("IsHart") && (Device.IsGen5Device || Device.IsFRPDevice))
            {
                if (ltgenWidgetHotItems.Contains("EnableCoriolisPressureComp") && ltgenWidgetHotItems["EnableCoriolisPressureComp"].Value.ToString() == "True")
                {
                    DataItem dataItem = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
                    // The factors are filled only when the widget item is no longer marked hot
                    // after the write.
                    if (dataItem != null && !dataItem.IsHot)
                    {
                        DataItem itemName = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
                        // The density factor is always checked. The flow factor uses the liquid
                        // recommendation when EnableGasStdVolCalcs is "False" and the gas one for
                        // any other value; it is left alone when that item or its value is
                        // missing.
                        SetValue("PressureCorrectionFactorForDensity", "RecommendedDensityFactor");
                        if (itemName != null && itemName.Value != null)
                        {
                            if (itemName.Value.ToString() == "False")
                                SetValue("PressureCorrectionFactorForFlow", "RecommendedFlowFactorLiquid");
                            else
                                SetValue("PressureCorrectionFactorForFlow", "RecommendedFlowFactorGas");
                        }
                    }
                }
            }
            if (!isWriteSuccessful)
            {
                if (Device.IsFeatureEnabled("Batcher") || Device.IsFeatureEnabled("IsDiscreteBatchFeatureLicensed"))
                {
                    // Discrete batch state 3 selects the batcher-running message; any other state,
                    // or a device without either batch feature, gets the generic rejection.
                    if (_DeviceWidget.Device.ReadValue<ushort>("DiscreteBatchState") == (ushort)3)
                        ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("BatcherisRunningError") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + ResourceProvider.GetString("BatcherisRunning")) + "\n\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                    else
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
                }
                else
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
            }
            _DeviceWidget.RefreshAsync();
            return isWriteSuccessful;
        }

        /// <summary>
        /// Replaces a correction factor only when its widget value parses as 0 and the recommended
        /// value read from the device is non-zero. For example, a factor of 0 with a recommendation
        /// of 0.998 is written as 0.998, while a factor of 1.2 or unparseable text is left as is.
        /// The write goes straight to the device, so its result is neither checked nor reported.
        /// </summary>
        private void SetValue(string actualValue, string recommendedValue)
        {
            DataItem dataItem = _DeviceWidget.GetItem(actualValue);
            float result;
            if (dataItem != null && dataItem.Value != null && (float.TryParse(dataItem.Value.ToString(), out result) && (double)result == 0.0))
            {
                float num = _DeviceWidget.Device.ReadValue<float>(recommendedValue);
                if ((double)num != 0.0)
                    _DeviceWidget.Device.Write(actualValue, (object)num);
            }
        }
    }

    public class PressureCompensationWriteHotItemsOperation : WriteHotItemsOperation, IOperation, IDisposable
    {
        public PressureCompensationWriteHotItemsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection ltgenWidgetHotItems = _DeviceWidget.GetHotItems();
            // Despite its name, this holds the return value: true unless a write was attempted and
            // its status was not good.
            bool haveLoggedWriteError = true;
            StatusCode statusCode = StatusCode.Good;
            // The NOCGeneralConfigurationPropertyGridWidget skips the empty check,
            // DeathByStupidity, the write and the message; it only runs the factor step and the
            // refresh, then returns true.
            if (_DeviceWidget.Name != "NOCGeneralConfigurationPropertyGridWidget")
            {
                ItemValueCollection hotItemsBySource = _DeviceWidget.GetHotItemsBySource("Screen");
                if (ltgenWidgetHotItems != null && hotItemsBySource != null && ltgenWidgetHotItems.Count == 0 && hotItemsBySource.Count == 0)
                    return true;
                if (!DeathByStupidity())
                    return false;
                _DeviceWidget.ClearHotItemsBySource("Screen");
                statusCode = _DeviceWidget.WriteHotItems(ltgenWidgetHotItems);
                if (StatusCode.IsGood(statusCode))
                    haveLoggedWriteError = true;
                else
                    haveLoggedWriteError = false;
            }
            if (ltgenWidgetHotItems != null && !Device.IsFeatureEnabled("IsHart") && (Device.IsGen5Device || Device.IsFRPDevice))
            {
                if (ltgenWidgetHotItems.Contains("EnableCoriolisPressureComp") && ltgenWidgetHotItems["EnableCoriolisPressureComp"].Value.ToString() == "True")
                {
                    DataItem dataItem = _DeviceWidget.GetItem("EnableCoriolisPressureComp");
                    if (dataItem != null && !dataItem.IsHot)
                    {
                        DataItem itemName = _DeviceWidget.GetItem("EnableGasStdVolCalcs");
                        SetValue("PressureCorrectionFactorForDensity", "RecommendedDensityFactor");
                        if (itemName != null && itemName.Value != null)
                        {
                            if (itemName.Value.ToString() == "False")
                                SetValue("PressureCorrectionFactorForFlow", "RecommendedFlowFactorLiquid");
                            else
                                SetValue("PressureCorrectionFactorForFlow", "RecommendedFlowFactorGas");
                        }
                    }
                }
            }
            // The rejection message appears only when a write was attempted and failed.
            if (_DeviceWidget.Name != "NOCGeneralConfigurationPropertyGridWidget" && !StatusCode.IsGood(statusCode))
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
            _DeviceWidget.RefreshAsync();
            return haveLoggedWriteError;
        }

        /// <summary>
        /// Same rule as the batcher's SetValue: a factor parsing as 0 is replaced by a non-zero
        /// recommended value read from the device.
        /// </summary>
        private void SetValue(string actualValue, string recommendedValue)
        {
            DataItem dataItem = _DeviceWidget.GetItem(actualValue);
            float result;
            if (dataItem != null && dataItem.Value != null && (float.TryParse(dataItem.Value.ToString(), out result) && result == 0.0))
            {
                float num = _DeviceWidget.Device.ReadValue<float>(recommendedValue);
                if (num != 0.0)
                    _DeviceWidget.Device.Write(actualValue, num);
            }
        }
    }
}
