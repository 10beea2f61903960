/*
 * Writes a fixed set of meter-verification parameters to the device. It first strips '+' and '/'
 * from the device's sensor type string and matches the result against the SensorModelType
 * enumeration's alternate names. The matching entry's name is stored as the widget's user value.
 * Nine widget items are then copied one at a time to their device counterparts. The first rejected
 * write shows an error box and stops; after all nine succeed, screen-sourced hot items are cleared
 * and the base write runs. Any exception is logged and reported as false.
 */
using System;
using System.Linq;
using System.Text;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class GetMVDefaultsParametersOperation : WriteHotItemsOperation, ProLink.Core.IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public GetMVDefaultsParametersOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            try
            {
                // Check Death by Stupidity was accomplished. If not return false, so that the user won't be able to write.
                if (!DeathByStupidity()) return false;

                var SensorModelType = Device.ReadValue<string>("SensorType_Str16");
                // Trimmed first, then stripped, so "AB+12/C " becomes "AB12C" before it is
                // compared with the alternate names.
                SensorModelType = EscapeSpecialCharacter(SensorModelType.Trim());

                var enumSensorModelType = _DeviceWidget.GetItem("SensorModelType") as EnumDataItem;
                var sensorModelValue = string.Empty;
                if (enumSensorModelType != null)
                {
                    // When several entries share the alternate name, the first in enumeration
                    // order wins. If the item is not an EnumDataItem or nothing matches, the empty
                    // string is stored.
                    var enumItemsList = enumSensorModelType.Enumeration
                        .Where(e => e.EnumItemDefinition.AlternateName == SensorModelType).ToList();
                    if (enumItemsList.Count > 0)
                    {
                        sensorModelValue = enumItemsList[0].Name;
                    }
                }
                _DeviceWidget.SetUserValue("SensorModelType", sensorModelValue);

                // Each *NewValue widget item is written to its paired *DeviceValue device item in
                // this fixed order. Writes that succeeded before a rejection are not rolled back.
                var statusCode = StatusCode.Bad;
                DataItem item = _DeviceWidget.GetItem("ToneLevelNewvalue");
                statusCode = Device.Write("ToneLevelDeivicevalue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("RampNewValue");
                statusCode = Device.Write("RampDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("BLTempCoeffNewValue");
                statusCode = Device.Write("BLTempCoeffDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("DriveSPFCFNewValue");
                statusCode = Device.Write("DriveSPFCFDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("PuckPFCFNewValue");
                statusCode = Device.Write("PuckPFCFDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("dFToneSpacingNewValue");
                statusCode = Device.Write("dFToneSpacingDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("FreqDriftLimitNewValue");
                statusCode = Device.Write("FreqDriftLimitDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("MaxSensorCurrentNewValue");
                statusCode = Device.Write("MaxSensorCurrentDeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                item = _DeviceWidget.GetItem("KFQ2NewValue");
                statusCode = Device.Write("KFQ2DeviceValue", item.Value);
                if (!StatusCode.IsGood(statusCode))
                {
                    ShowRejectedMessage();
                    return false;
                }

                // Screen-sourced hot items are cleared before base.Execute runs, so they are no
                // longer pending when the base write starts.
                _DeviceWidget.ClearHotItemsBySource("Screen");

                return base.Execute();
            }
            catch (Exception e)
            {
                // An exception is logged and then falls through to return false, so the caller
                // treats a thrown failure as a failed write.
                log.Error("Exeception captured in GetMVDefaultsParametersOperation class", e);
            }

            return false;
        }

        /// <summary>
        /// Removes '+' and '/' rather than escaping them, and keeps every other character in order.
        /// On an exception it logs and returns whatever was built up to that point.
        /// </summary>
        private string EscapeSpecialCharacter(string valueWithoutWildcards)
        {
            var escapedDBString = new StringBuilder();
            try
            {
                for (var i = 0; i < valueWithoutWildcards.Length; i++)
                {
                    var character = valueWithoutWildcards[i];
                    switch (character)
                    {
                        case '+':
                        case '/':
                            continue;
                    }

                    escapedDBString.Append(character);
                }
            }
            catch (Exception e)
            {
                log.Error("CalibrationOperations.cs :: GetMVDefaultsParametersOperation : EscapeSpecialCharacter() " + e);
            }

            return escapedDBString.ToString();
        }

        /// <summary>
        /// Shows the write-protection text resolved through the resource provider, stamped with the
        /// current local time.
        /// </summary>
        private void ShowRejectedMessage()
        {
            MessageBox.ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                               (_DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage
                                                    .GetWriteProtectionErrorMessage())) + " \n " +
                                               DateTime.Now.ToString(),
                _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                MessageBox.MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
        }
    }
}
