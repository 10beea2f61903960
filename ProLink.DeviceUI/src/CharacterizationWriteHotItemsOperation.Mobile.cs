/*
 * Before handing off to the base hot-item write, it replaces the sensor type value with its
 * display form when the device is simulated or offline. After the write, if that item had been
 * changed, it refreshes the sensor type picker from the device. The hot flag is read before the
 * write, so the later picker refresh depends on the state on entry.
 */
using ProLink.Core;
using System;
using System.Linq;
using System.Threading.Tasks;
using PLog;
using ProLink.Core.Client;
using ProLink.MessageBox;
using ProLink.Controls;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    /// <class>CharacterizationWriteHotItemsOperation</class>
    /// <description>
    /// This file contains methods and data memebers for CharacterizationWriteHotItemsOperation functionality.
    /// </description>
    /// <notes>
    /// N/A
    /// </notes>
    public class CharacterizationWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        /// <summary>
        /// CharacterizationWriteHotItemsOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public CharacterizationWriteHotItemsOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// ExecuteAsync
        /// This is used to set wait write operation on Characterization
        /// </summary>
        /// <returns></returns>
        public async override Task<bool> ExecuteAsync()
        {
            bool isSensorTypeHot = false;
            EnumDataItem sensortype = _DeviceWidget.GetItem("SensorType_Str16") as EnumDataItem;
            if (sensortype != null)
            {
                isSensorTypeHot = sensortype.IsHot;
            }
            if (sensortype != null && Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
            {
                // Compares the current value with each enumeration definition value, trimmed and
                // lower-cased on both sides, so " ABC " matches "abc". The first match's text
                // replaces the value, and no match gives a space-padded INVALID string.
                EnumItem anItem = sensortype.Enumeration.Where((en) => (Convert.ToString(en.EnumItemDefinition.Value).Trim().ToLower() == Convert.ToString(sensortype.Value).Trim().ToLower())).FirstOrDefault();
                sensortype.Value = anItem == null ? "INVALID         " : anItem.Text;
            }
            var status = await base.ExecuteAsync();
            if (isSensorTypeHot)
            {
                SelectControl sensortypepicker = _DeviceWidget.GetControl("SensorType_Str16") as SelectControl;
                if (sensortypepicker != null)
                {
                    // Shows the value read back from the device, not the one just sent.
                    sensortypepicker.Combotext(Device.ReadValue<string>("SensorType_Str16"));
                }
            }
            return status;
        }
    }
}
