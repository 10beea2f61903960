/*
 * Writes a drive-settings widget's pending (hot) items to the device through the base
 * WriteHotItemsOperation. When the device is simulated or offline, each pending override item is
 * first also written under its actual-value name, so the device's actual values follow the
 * overrides.
 */
namespace ProLink.DeviceUI
{
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Change Drive settings widget
    /// </summary>
    public class ChangeDriveSettingsPropertyGridWriteHotItemsOperation : WriteHotItemsOperation
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeDriveSettingsPropertyGridWriteHotItemsOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The Device data configuration.</param>
        public ChangeDriveSettingsPropertyGridWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }
        #region ISequenceOperation Members
        /// <summary>
        /// Writes the hot items to the device
        /// </summary>
        /// <returns>
        /// True on success, otherwise False
        /// </returns>
        public override bool Execute()
        {
            // With nothing pending there is nothing to write, so the operation succeeds without
            // touching the device or calling DeathByStupidity.
            ItemValueCollection hotItems = _DeviceWidget.GetHotItems();
            if (hotItems.Count == 0)
            {
                return true;
            }
            // A false result from DeathByStupidity ends the operation before any write.
            if (!DeathByStupidity())
            {
                return false;
            }
            // Only in simulation or offline mode; on a live device only the base write runs.
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                var itemTargetAmplitude = _DeviceWidget.GetItem("Target_Amplitude_Override");
                var itemActualDrivePCoefficient = _DeviceWidget.GetItem("OverrideDrivePCoefficient");
                var itemActualDriveICoefficient = _DeviceWidget.GetItem("OverrideDriveICoefficient");

                // Each override is copied only if it is pending, taking the widget item's current
                // value; for example, a pending Target_Amplitude_Override is written to
                // Target_Amplitude.
                if (hotItems.Contains("Target_Amplitude_Override"))
                {
                    Device.Write("Target_Amplitude", itemTargetAmplitude.Value);
                }
                if (hotItems.Contains("OverrideDrivePCoefficient"))
                {
                    Device.Write("ActualDrivePCoefficient", itemActualDrivePCoefficient.Value);
                }
                if (hotItems.Contains("OverrideDriveICoefficient"))
                {
                    Device.Write("ActualDriveICoefficient", itemActualDriveICoefficient.Value);
                }
            }

            return base.Execute();
        }

        #endregion
    }
}
