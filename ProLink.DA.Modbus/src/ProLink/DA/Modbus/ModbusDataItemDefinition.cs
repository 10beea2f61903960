/*
 * Holds a Modbus item's configuration read from XML attributes: address, length, handler names and
 * converter names. Setting location fills LocationType and Access together, and setting dataType
 * fills in whichever converter names are still unset.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class ModbusDataItemDefinition : ElementDefinition
    {
        public ModbusDataItemDefinition()
        {
            ReadHandler = "ReadHandler";
            WriteHandler = "WriteHandler";
        }
 
        [ConfigXMLField("length")]
        public int Length { get; set; }

        [ConfigXMLField("address")]
        public int Address { get; set; }

        [ConfigXMLField("readHandler")]
        public string ReadHandler { get; set; }

        [ConfigXMLField("writeHandler")]
        public string WriteHandler { get; set; }

        [ConfigXMLField("deviceToHostConverter")]
        public string DeviceToHostConverter { get; set; }

        [ConfigXMLField("hostToDeviceConverter")]
        public string HostToDeviceConverter { get; set; }

        [ConfigXMLField("location")]
        public string StringLocation
        {
            // Write-only: only the derived LocationType is kept. Unknown texts match no case and
            // leave both LocationType and Access unchanged.
            set
            {
                switch (value)
                {
                    // Holding registers and coils get ReadWrite access, while input registers and
                    // input bits get Read only.
                    case "HoldingRegister":
                        LocationType = LocationType.HoldingRegister;
                        Access = "ReadWrite";
                        break;
                    case "InputRegister":
                        LocationType = LocationType.InputRegister;
                        Access = "Read";
                        break;
                    case "InputBit":
                        LocationType = LocationType.InputBit;
                        Access = "Read";
                        break;
                    case "Coil":
                        LocationType = LocationType.Coil;
                        Access = "ReadWrite";
                        break;
                }
            }
        }

        [ConfigXMLField("dataType")]
        public override string DataType
        {
            get { return base.DataType; }
            set
            {
                base.DataType = value;
                // Converter names set before dataType are kept. A dataType of "UInt16" with
                // neither converter name set makes both names "UInt16", and names assigned
                // afterwards overwrite these.
                if (DeviceToHostConverter == null)
                    DeviceToHostConverter = value;
                if (HostToDeviceConverter == null)
                    HostToDeviceConverter = value;
            }
        }

        public LocationType LocationType { get; set; }
    }
}
