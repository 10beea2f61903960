/*
 * Copies the meter verification tuning values edited on screen to their device parameters, then
 * marks the screen values as written. Each of nine screen items is paired with one device
 * parameter. Execute writes either all nine or only those with Screen-sourced hot entries, and
 * stops at the first rejected write. After the writes it calls the base Execute, reformats the
 * nine screen values and clears the Screen hot items. A rejected write shows an error box, and
 * earlier writes stay in place.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Windows;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.MessageBox;

    /// <summary>
    /// Write meter verifation parameters information.
    /// </summary>
    public class WriteMVParametersOperation : WriteHotItemsOperation
    {
        /// <summary>
        /// Initializes a new instance of the WriteMVParametersOperation class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">WriteHotItems</param>
        public WriteMVParametersOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Performs the operation.
        /// </summary>
        /// <returns>True if no error</returns>
        public override bool Execute()
        {
            // A false result here ends the operation before any device write.
            if (!this.DeathByStupidity())
            {
                return false;
            }

            StatusCode statuscode = StatusCode.Bad;

            // Both collections are read before any write, so the branch taken depends on their
            // state when Execute starts.
            ItemValueCollection hotitems = this._DeviceWidget.GetHotItems();
            DataItem dataitem;
            ItemValueCollection tempscreencontrols = this._DeviceWidget.GetHotItemsBySource("Screen");
            // When there are no hot items of either kind, all nine values are written
            // unconditionally in the fixed order below, without checking which ones changed.
            if (hotitems.Count == 0 && tempscreencontrols.Count == 0)
            {
                dataitem = this._DeviceWidget.GetItem("ToneLevelNewvalue");
                statuscode = this.Device.Write("ToneLevelDeivicevalue", dataitem.Value);
                // Each failed write shows the rejection message and returns false at once. The
                // remaining parameters, base.Execute and the screen cleanup are then all skipped.
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("RampNewValue");
                statuscode = this.Device.Write("RampDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("BLTempCoeffNewValue");
                statuscode = this.Device.Write("BLTempCoeffDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("DriveSPFCFNewValue");
                statuscode = this.Device.Write("DriveSPFCFDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("PuckPFCFNewValue");
                statuscode = this.Device.Write("PuckPFCFDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("dFToneSpacingNewValue");
                statuscode = this.Device.Write("dFToneSpacingDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("FreqDriftLimitNewValue");
                statuscode = this.Device.Write("FreqDriftLimitDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("MaxSensorCurrentNewValue");
                statuscode = this.Device.Write("MaxSensorCurrentDeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }

                dataitem = this._DeviceWidget.GetItem("KFQ2NewValue");
                statuscode = this.Device.Write("KFQ2DeviceValue", dataitem.Value);
                if (!(StatusCode.IsGood(statuscode)))
                {
                    this.ShowRejectedMessage();
                    return false;
                }
            }
            else
            {
                // Only values that appear among the Screen-sourced hot items are written. Example:
                // if only RampNewValue and KFQ2NewValue are present, exactly two writes are made,
                // RampDeviceValue and then KFQ2DeviceValue. If there are other hot items but none
                // from Screen, none of the nine is written here.
                if (tempscreencontrols.Contains("ToneLevelNewvalue"))
                {
                    dataitem = this._DeviceWidget.GetItem("ToneLevelNewvalue");
                    statuscode = this.Device.Write("ToneLevelDeivicevalue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("RampNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("RampNewValue");
                    statuscode = this.Device.Write("RampDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("BLTempCoeffNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("BLTempCoeffNewValue");
                    statuscode = this.Device.Write("BLTempCoeffDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("DriveSPFCFNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("DriveSPFCFNewValue");
                    statuscode = this.Device.Write("DriveSPFCFDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("PuckPFCFNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("PuckPFCFNewValue");
                    statuscode = this.Device.Write("PuckPFCFDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("dFToneSpacingNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("dFToneSpacingNewValue");
                    statuscode = this.Device.Write("dFToneSpacingDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("FreqDriftLimitNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("FreqDriftLimitNewValue");
                    statuscode = this.Device.Write("FreqDriftLimitDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("MaxSensorCurrentNewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("MaxSensorCurrentNewValue");
                    statuscode = this.Device.Write("MaxSensorCurrentDeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }

                if (tempscreencontrols.Contains("KFQ2NewValue"))
                {
                    dataitem = this._DeviceWidget.GetItem("KFQ2NewValue");
                    statuscode = this.Device.Write("KFQ2DeviceValue", dataitem.Value);
                    if (!(StatusCode.IsGood(statuscode)))
                    {
                        this.ShowRejectedMessage();
                        return false;
                    }
                }
            }

            // Runs only after every required write has succeeded. Its return value is ignored, and
            // Execute goes on to the cleanup.
            base.Execute();

            // All nine items are reformatted, whether or not they were written in this call.
            string[] controls = { "ToneLevelNewvalue", "RampNewValue", "BLTempCoeffNewValue", "DriveSPFCFNewValue", "PuckPFCFNewValue", "dFToneSpacingNewValue", "FreqDriftLimitNewValue", "MaxSensorCurrentNewValue", "KFQ2NewValue" };
            foreach (string control in controls)
            {
                this.SetScreenItems(control);
            }

            // The Screen entries are cleared last, so the next Execute starts with no
            // Screen-sourced hot items.
            this._DeviceWidget.ClearHotItemsBySource("Screen");
            return true;
        }

        /// <summary>
        /// Builds the error text from the rejection string, a blank line, the write-protection
        /// message resolved through the resource provider, and the current local time.
        /// </summary>
        private void ShowRejectedMessage()
        {
            ProlinkMessageBox.Show(
            this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n" + "\n" +
                    this._DeviceWidget.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                    this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.OK,
                    MessageBoxImage.Error);
        }

        /// <summary>
        /// Rewrites the item's value as text through the device's Float formatter with an empty
        /// format argument, then clears its hot flag. Missing items and null values are left
        /// untouched.
        /// </summary>
        private void SetScreenItems(string controlname)
        {
            DataItem controlitem = this._DeviceWidget.GetItem(controlname);
            if (controlitem != null)
            {
                if (controlitem.Value != null)
                {
                    string format = this._DeviceWidget.Device.GetFormatter("Float").Format(controlitem.Value, string.Empty);
                    controlitem.SetValue(format);
                    controlitem.IsHot = false;
                }
            }
        }
    }
}
