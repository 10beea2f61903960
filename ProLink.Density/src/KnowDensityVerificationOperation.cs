/*
 * Writes the known-density elevation back to the device when the user has edited it. The screen
 * keeps elevation and unit as two items, and the device holds them as one code. Execute maps each
 * item to its enumeration name, joins the two names and looks the result up in a third enumeration
 * to get the value it writes. A rejected write shows an error box. Any exception is logged and
 * returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System;
using System.Windows;
using System.Linq;
using NLog;
using ProLink.MessageBox;

namespace ProLink.Density
{
    public class KnowDensityVerificationOperation : OperationBase
    {
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public KnowDensityVerificationOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)

            {

            }

        public override bool Execute()
        {
            try
            {
                var elevationItem = _DeviceWidget.GetItem("Elevation_KnownDensity");
                var elevationUnitItem = _DeviceWidget.GetItem("Elevation_KnownDensityUnit");
                // With neither item hot, nothing is written and Execute returns true.
                var isEdited = elevationItem.IsHot || elevationUnitItem.IsHot;

                if (isEdited)
                {
                    var elevationName = GetItemMatchingValue("Elevation_KnowDensityEnumeration", elevationItem.Value.ToString());
                    var unitName = GetItemMatchingValue("Elevation_KnowDensityUnitEnumeration", elevationUnitItem.Value.ToString());
                    // The two names are joined in order, elevation first: names "A" and "B" are
                    // looked up as "AB". If no entry matches, GetItemMatchingName returns
                    // string.Empty, and that empty value is what gets written.
                    var combinedValue = GetItemMatchingName("Elevation_Knw_DensityEnumeration", elevationName + unitName);

                    var result = Device.Write("Elevation_Knw_Density", combinedValue);
                    
                    if (StatusCode.IsGood(result))
                    {
                        // Hot items are cleared only after a good write, so after a rejected write
                        // the edits stay hot and the next Execute tries again.
                        _DeviceWidget.ClearAllHotItems();
                        return true;
                    }else
                    {
                        // The message joins the rejection text, the device's write-protection
                        // message and the current time.
                        ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + base.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                        _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            catch(Exception e1)
            {
                // Any exception is logged, and the operation returns false.
                log.Error("Failed to perform operation KnowDensityVerificationOperation", e1);
                return false;
            }
           
            // This is reached only when nothing was edited.
            return true;
        }

        #region Private methods
        /// <summary>
        /// Maps a raw value to the name of its enumeration entry. It has no catch of its own, so a
        /// failure goes to the catch in Execute.
        /// </summary>
        private string GetItemMatchingValue(string Enumaration,string Value)
        {
            return Device.NDDADeviceConfiguration.GetEnumeration(Enumaration).GetItemMatchingValue(Value).Name;
        }

        /// <summary>
        /// Maps a name back to the entry's value, returning string.Empty instead of throwing when
        /// the lookup fails.
        /// </summary>
        private string GetItemMatchingName(string Enumaration, string Text)
        {
            try
            {
                return Device.NDDADeviceConfiguration.GetEnumeration(Enumaration).GetItemMatchingName(Text).Value;
            }
            catch (Exception e2)
            {
                log.Error("Failed to EnumerationDef in GetItemMatchingName from KnowDensityVerificationOperation", e2);
                return string.Empty;
            }
        }
        #endregion
    }
}
