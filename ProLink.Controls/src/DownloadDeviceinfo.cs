/*
 * Builds display strings for a connected device: its name, a connection-type label and revision
 * text. GetTransmitterRevision calls GetSoftwareRev, which reads the old revision and, for some
 * device type codes and revision thresholds, a newer version number; comparing the two chooses the
 * format. GetCPRevString reuses that revision for some type codes and otherwise reads a firmware
 * checksum, then passes the value through GetFormateValue. The checksum items in GetFormateValue
 * lead back into GetCPRevString, which calls it with an empty name, so the default branch ends
 * that chain. Values are read from the device on every call.
 */
using System;
using System.Windows;
using System.Xml.Serialization;
using ProLink.Core;
using ProLink.Core.Client;
 

namespace ProLink.Controls
{
    public class DownloadDeviceinfo
    {
        /// <summary>
        /// Every method dereferences this without a null check, so the constructor needs a non-null
        /// device.
        /// </summary>
        private ClientNDDADevice Device { get; set; }

        private IResourceProvider ResourceProvider { get; set; }
        public DownloadDeviceinfo(ClientNDDADevice device, IResourceProvider resourceProvider)
        {
            Device = device;
            ResourceProvider = resourceProvider;
        }

        public string GetDeviceName()
        {
            return Device.DeviceName;
        }

        /// <summary>
        /// An unmatched or null connection type returns an empty string.
        /// </summary>
        public string GetConnectionType()
        {
            var type = string.Empty;
            var connectionType = Device.Identity.ConnectionType;
            if (connectionType == "galravio.modbus.serial.rtu" || connectionType == "galravio.modbus.serial.ascii")
            {
                type = "MODBUS";
            }
            else if (connectionType == "galravio.hart.serial.bel202" || connectionType == "galravio.hart.serial.rs485")
            {
                type = "HART";
            }
            else if (connectionType == "galravio.simulation")
            {
                type = "SIMULATION";
            }
            return type;
        }

        /// <summary>
        /// A null value returns an empty string before the item name is examined.
        /// </summary>
        private string GetFormateValue(string ItemName, object value)
        {
            var result = string.Empty;
            if (value == null)
            {
                return result;
            }

            switch (ItemName)
            {
                case "Model700SoftwareRevision":
                case "TransmitterSoftwareVersionNumber":
                    {
                        // Devices with this feature store the value in hundredths, so 412 becomes
                        // "4.12".
                        if (Device.IsFeatureEnabled("Is8XX"))
                        {
                            result = String.Format("{0:#.00}", Convert.ToDouble(value) / 100);
                            break;
                        }
                        else
                        {
                            // The 'x' is copied as a literal by the custom format, so 36 becomes
                            // "3.6x".
                            result = String.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                            break;
                        }
                    }
                case "TransmitterSoftwareRevision":
                    {
                        // This repeats the mapping in GetConnectionType. Other connection types
                        // leave type empty and fall to the non-MODBUS branch.
                        var type = "";
                        var connectionType = Device.Identity.ConnectionType;
                        if (connectionType == "galravio.modbus.serial.rtu" || connectionType == "galravio.modbus.serial.ascii")
                        {
                            type = "MODBUS";
                        }
                        else if (connectionType == "galravio.hart.serial.bel202" || connectionType == "galravio.hart.serial.rs485")
                        {
                            type = "HART";
                        }

                        // For these two type codes over MODBUS the value is still divided by ten
                        // but shown with two decimals, so 36 becomes "3.60".
                        if (Device.Identity.DeviceTypeCode == 0x15 || Device.Identity.DeviceTypeCode == 0x34)
                        {
                            if (type == "MODBUS")
                            {
                                result = String.Format("{0:#.00}", Convert.ToDouble(value) / 10);
                                break;
                            }
                            else
                            {
                                result = String.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                                break;
                            }
                        }
                        else
                        {
                            result = String.Format("{0:#.0x}", Convert.ToDouble(value) / 10);
                            break;
                        }
                    }
                case "TransmitterFirmwareChecksum":
                case "CoreProcessorFirmwareChecksum":
                    {
                        // The passed value is ignored. GetCPRevString calls back with an empty
                        // item name, so this case is not reached again.
                        result = GetCPRevString();
                        break;
                    }
                default:
                    {
                        // Only the exact text "0.0" is replaced.
                        if (value.ToString() == "0.0")
                        {
                            result = "Not Available";
                        }
                        else
                        {
                            result = value.ToString();
                        }
                        break;
                    }
            }

            // A zero value formats as ".0x" because '#' drops the leading zero.
            if (result == ".0x")
            {
                result = "0.0x";
            }
            return result;
        }

        public string GetTransmitterRevision()
        {
            string result = string.Empty;
            int softRevOld, softRevNew;
            GetSoftwareRev(out softRevOld, out softRevNew);
            // The old revision is in tenths, so 36 becomes 3.6 and shows as "3.6x".
            double TxRev = softRevOld / 10.0;
            // A differing newer number is shown in hundredths, so 412 becomes "4.12". When
            // GetSoftwareRev did not read it, both values are equal and the old format is used.
            if (softRevNew != softRevOld)
            {
                result = string.Format("{0:#.00}", (softRevNew / 100.0));
            }
            else
            {
                result = string.Format("{0:#.0x}", TxRev);
            }

            // This overrides the choice above, so HART devices always get the old format.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                result = string.Format("{0:#.0x}", TxRev);
            }

            if (result == ".0x")
            {
                result = "0.0x";
            }

            // A zero newer number formats as ".00" for the same reason as ".0x".
            if (result == ".00")
            {
                result = "0.00";
            }
            return result;
        }

        /// <summary>
        /// Both outputs start as the old revision. softwareRevNew changes only when
        /// TransmitterSoftwareVersionNumber is read.
        /// </summary>
        private void GetSoftwareRev(out int softwareRevOld, out int softwareRevNew)
        {
            object value = (double)0;
            object value1 = (double)0;
            Device.Read("TransmitterSoftwareRevision", out value);
            int softwareRev = Convert.ToInt32(value);
            softwareRevOld = softwareRev;
            softwareRevNew = softwareRev;
            switch (Device.Identity.DeviceTypeCode)
            {
                // These type codes always read the newer version number, whatever the old revision
                // is.
                case 0x41:
                case 0x2D:
                case 0x34:
                case 0x39:
                case 0x33:
                case 0x16:
                case 0x36:
                case 0x35:
                case 0x37:
                case 0x3b:
                case 0x3a:
                case 0x32:
                case 0x50:
                case 0x2C:
                    Device.Read("TransmitterSoftwareVersionNumber", out value1);
                    softwareRevNew = Convert.ToInt32(value1);
                    break;
                default:
                    // Here the newer number depends on the old revision. With type 0x2b and an old
                    // revision of 29, both outputs stay 29 and the display is "2.9x". From 30 up,
                    // the version number is read.
                    if (softwareRev >= 30 && Device.Identity.DeviceTypeCode == 0x2b)
                    {
                        Device.Read("TransmitterSoftwareVersionNumber", out value1);
                        softwareRevNew = Convert.ToInt32(value1);
                    }
                    else if ((softwareRev >= 31 && Device.Identity.DeviceTypeCode == 0x28) || (softwareRev >= 36 && (Device.Identity.DeviceTypeCode == 0x24 || Device.Identity.DeviceTypeCode == 0x25 || Device.Identity.DeviceTypeCode == 0x26 || Device.Identity.DeviceTypeCode == 0x27 || Device.Identity.DeviceTypeCode == 0x29 || Device.Identity.DeviceTypeCode == 0x2a)))
                    {
                        Device.Read("TransmitterSoftwareVersionNumber", out value1);
                        softwareRevNew = Convert.ToInt32(value1);                        
                    }
                    break;
            }
        }

        /// <summary>
        /// Returns the transmitter revision text for the listed type codes and a checksum reading
        /// for all others. The result is formatted through the default branch of GetFormateValue.
        /// </summary>
        public string GetCPRevString()
        {
            string itemName = string.Empty;
            string Revision = GetTransmitterRevision();
            object value = null;
            switch (Device.Identity.DeviceTypeCode)
            {

                // For these codes the value is already a formatted string, and GetFormateValue
                // returns it unchanged unless it is "0.0".
                case 0x34:
                case 0x36:
                case 0x35:
                case 0x37:
                case 0x39:
                case 0x3b:
                case 0x3E6:
                case 0x16:
                case 0x15:
                case 0x07:
                case 0x21:
                    {
                        value = Revision;
                        break;
                    }
                default:
                    {
                        itemName = "TransmitterFirmwareChecksum";
                        Device.Read(itemName, out value);
                        if (Revision == null)
                        {
                            itemName = "CoreProcessorFirmwareChecksum";
                            Device.Read(itemName, out value);
                        }
                        break;
                    }
            }

            // A missing reading becomes 0 so that the value passed to GetFormateValue is never
            // null.
            if (value == null)
            {
                value = (double)0;
            }
            return GetFormateValue(string.Empty, value);
        }
    }
}
