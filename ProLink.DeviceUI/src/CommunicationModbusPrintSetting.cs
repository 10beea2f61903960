/*
 * Decides which Modbus communication lines print from the device type, the connection type and the
 * modem type in the identity data. NGCDevelopment and PGMBV4Development devices on a serial RTU
 * connection through a 5700USB modem hide codes "1" and "2" and print the rest. An NGC device
 * whose software revision is not 130, 200 or 210 instead prints only "1" and "2". Every other
 * device also prints only those two codes.
 */
using ProLink.Core;
using DeviceTypeCode = ProLink.Controls.DeviceTypeCode;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Dynamic Print, done according to the Menu Structure, Please refer the Menu, while adding new item
    /// </summary>
    public class CommunicationModbusPrintSetting : PrintScreenItemBase
    {
        public override bool DynamicPrint()
        {
            base.GetlistPrintableItem();

            // With no device, canPrint is returned unchanged.
            if (Context.Device != null)
            {
                object ModemType;
                // TryGetValue leaves ModemType null when the key is missing, and the null checks
                // below treat that as no match.
                Context.Device.DataSource.Identity.TryGetValue(DeviceIdentityKeys.ModemType, out ModemType);

                // Print the item based on Device Connection Type and Revision.
                if (Context.Device.Identity.DeviceTypeCode == ((int)DeviceTypeCode.NGCDevelopment) && Context.Device.DataSource.Identity.ConnectionType == "galravio.modbus.serial.rtu" && ModemType != null && ModemType.ToString() == "5700USB")
                {
                    // Print Device Address and Burst Interval Option if Device Version matched.
                    if (Context.Device.DataSource.Identity.SoftwareRevision.Equals(130) ||
                        Context.Device.DataSource.Identity.SoftwareRevision.Equals(200) ||
                        Context.Device.DataSource.Identity.SoftwareRevision.Equals(210))
                    {
                        canPrint = printValue != "1" && printValue != "2";
                    }
                    else
                    {
                        canPrint = printValue == "1" || printValue == "2";
                    }
                }
                else if (Context.Device.Identity.DeviceTypeCode == ((int)DeviceTypeCode.PGMBV4Development) && Context.Device.DataSource.Identity.ConnectionType == "galravio.modbus.serial.rtu" && ModemType != null && ModemType.ToString() == "5700USB")
                {
                    canPrint = printValue != "1" && printValue != "2";
                }
                else
                {
                    canPrint = printValue == "1" || printValue == "2";
                }

            }
            return canPrint;

        }

    }
}
