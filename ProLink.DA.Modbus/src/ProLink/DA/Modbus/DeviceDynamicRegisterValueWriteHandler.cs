/*
 * Writes a value to an arbitrary device register described by configuration items, not by a fixed
 * definition. Write builds a temporary "DynItem" definition from the ModbusStartingAddress,
 * ModbusDataType, ModbusDataLength and ModbusLocationType items. On device type 40 it pads string
 * values at three addresses, then writes. When the address is a serial setting for vendor 31 or 38
 * and the write succeeds, HandleDeviceDynamicConnection updates the connection properties and
 * reopens the serial channel, with isDynamicChange set around that call. Afterwards the name of
 * the configured item at that address is stored in ModbusDataItemName. The helper methods turn
 * setting codes into baud rates, parity and stop bits.
 */
using System;
using System.IO.Ports;
using NLog;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
	/// <summary>
	/// write handler to write the application dynamic register device values
	/// </summary>
	public class DeviceDynamicRegisterValueWriteHandler : WriteHandlerBase, IWriteHandler
	{
		private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public DeviceDynamicRegisterValueWriteHandler(IModbusDataSource dataSource)
				: base(dataSource)
		{

		}

		/// <summary>
        /// Not supported
		/// </summary>
		/// <param name="context"></param>
		/// <param name="itemToWrite"></param>
		/// <param name="result"></param>
		/// <param name="diagnosticInfo"></param>
        /// <param name="address"></param>
		/// <returns>written value status code</returns>
		public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
		{
			throw new NotSupportedException();
		}

        /// <summary>
        /// Gets the dynamic registers address,data type & length and writes the register value to the device holding register at startting address with length.
        /// </summary>
        /// <param name="context"></param>
        /// <param name="itemToWrite"></param>
        /// <param name="result"></param>
        /// <param name="diagnosticInfo"></param>
        /// <returns>written value status code</returns>
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            result = null;
            diagnosticInfo = null;
            StatusCode status;
            // A new definition is built on every call and is not looked up by name; the four
            // configuration items below fill it in.
            ModbusDataItemDefinition def = new ModbusDataItemDefinition();
            def.Name = "DynItem";
            // Each configuration item is optional: a missing item or a null Value leaves that
            // field of the definition at its default.
            ModbusDataItemDefinition startingAddrIdentityItem = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusStartingAddress"); 

            // The starting address is held as text, for example "1133", and converted to the
            // integer 1133.
            if (startingAddrIdentityItem != null && startingAddrIdentityItem.Value != null)
                def.Address = Convert.ToInt32(startingAddrIdentityItem.Value);

            ModbusDataItemDefinition dataTypeIdentityItem = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDataType");
            if (dataTypeIdentityItem != null && dataTypeIdentityItem.Value != null)
                def.DataType = Convert.ToString(dataTypeIdentityItem.Value);

            // The data type variable is reused here to look up the data length item.
            dataTypeIdentityItem = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDataLength");
            if (dataTypeIdentityItem != null && dataTypeIdentityItem.Value != null)
                def.Length = Convert.ToInt32(dataTypeIdentityItem.Value);

            ModbusDataItemDefinition locationTypeIdentityItem = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusLocationType");
            if (locationTypeIdentityItem != null && locationTypeIdentityItem.Value != null)
                def.StringLocation = Convert.ToString(locationTypeIdentityItem.Value);

            def.Source = "Device";
            ModbusItemValue itemToWriteDef = new ModbusItemValue(def);
            ModbusItemResult modbusResult = null;
            // The requested value is taken as is; it may be replaced by a padded string below.
            itemToWriteDef.Value = itemToWrite.Value;

            if (startingAddrIdentityItem != null)
            {
                // On device type 40, values written at addresses "68", "96" and "104" are
                // right-padded with spaces to 8, 16 and 32 characters. For example, "ABC" at "68"
                // becomes "ABC" followed by five spaces. PadRight never shortens a longer value.
                if (m_DataSource.Identity.DeviceTypeCode == 40)
                {
                    if (startingAddrIdentityItem.Value == "68" || startingAddrIdentityItem.Value == "96" || startingAddrIdentityItem.Value == "104")
                    {
                        int length = 0;
                        // The switch repeats the three addresses tested above, so length is always
                        // set before use.
                        switch (startingAddrIdentityItem.Value)
                        {
                            case "68":
                                length = 8;
                                break;
                            case "104":
                                length = 32;
                                break;
                            case "96":
                                length = 16;
                                break;
                        }
                        itemToWriteDef.Value = itemToWriteDef.Value.ToString().PadRight(length);
                    }
                }
            }

            // When the device address is 111, all special-case branches are skipped and the value
            // is written plainly.
            if (m_DataSource.Identity.Address != 111)
            {
                // The cast gives null for other IModbusDataSource implementations; in that case
                // the write still happens but the connection is not changed.
                ModbusDataSource dataSource = m_DataSource as ModbusDataSource;

                // Each branch pairs a vendor and a holding-register address with one serial
                // setting. Vendor 31 uses 1133 baud, 1134 parity, 1135 stop bits and 313 slave
                // address. Vendor 38 uses 115 baud, 116 parity, 117 stop bits and 109 address.
                if (startingAddrIdentityItem != null)
                {
                    //For updating RS485Baud After Successfull write
                    if (startingAddrIdentityItem.Value == "1133" && m_DataSource.Identity.VendorCode == 31 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        // The device write comes first, and the host connection changes only after
                        // a good status, so a failed write leaves the connection on its old
                        // settings.
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                // HandleDeviceDynamicConnection catches all its own exceptions, so
                                // the flag is always reset afterwards.
                                dataSource.isDynamicChange = true;
                                // The raw code string is passed on, for example "4";
                                // HandleDeviceDynamicConnection and its helpers translate it.
                                HandleDeviceDynamicConnection("RS485BaudRateSetting", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }

                    }
                    //For updating BaudRate After Successfull write
                    else if (startingAddrIdentityItem.Value == "115" && m_DataSource.Identity.VendorCode == 38 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("CommunicationsBaudRate", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }

                    }
                    //For updating ModbusAddress After Successfull write
                    else if (startingAddrIdentityItem.Value == "313" && m_DataSource.Identity.VendorCode == 31 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        // A slave address change updates only the ADDRESS property; the serial
                        // channel fields stay the same, though the port is still reopened.
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("ModbusSlaveAddress", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }
                    }
                    else if (startingAddrIdentityItem.Value == "109" && m_DataSource.Identity.VendorCode == 38 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("Modbus_Address", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }

                    }
                    //For updating RS485Parity After Successfull write
                    else if (startingAddrIdentityItem.Value == "1134" && m_DataSource.Identity.VendorCode == 31 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("RS485ParitySetting", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }

                    }
                    //For updating ModbusParity After Successfull write
                    else if (startingAddrIdentityItem.Value == "116" && m_DataSource.Identity.VendorCode == 38 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("CommunicationsParity", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }
                    }
                    //For updating RS485StopBits After Successfull write
                    else if (startingAddrIdentityItem.Value == "1135" && m_DataSource.Identity.VendorCode == 31 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("RS485StopBitsSetting", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }
                    }
                    //For updating ModbusStopBits After Successfull write
                    else if (startingAddrIdentityItem.Value == "117" && m_DataSource.Identity.VendorCode == 38 && startingAddrIdentityItem.LocationType == LocationType.HoldingRegister)
                    {
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                        if (StatusCode.IsGood(status))
                        {
                            if (dataSource != null)
                            {
                                dataSource.isDynamicChange = true;
                                HandleDeviceDynamicConnection("CommunicationsStopBits", Convert.ToString(itemToWriteDef.Value));
                                dataSource.isDynamicChange = false;
                            }
                        }

                    }
                    else
                        status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
                }
                else
                    status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);
            }
            else
                status = m_DataSource.Write(context, itemToWriteDef, out modbusResult, out diagnosticInfo);

            // The result is always named "ModbusDataValue", whatever item was requested. The data
            // source's diagnostic is replaced by a new empty DiagnosticInfo.
            result = new ItemResult(new ItemIdentifier("ModbusDataValue"));
            result.StatusCode = status.Code;
            diagnosticInfo = new DiagnosticInfo();

            try
            {
                // If the location type item is missing, Enum.Parse receives null and throws
                // ArgumentNullException, which the catch below logs. A missing address item
                // converts to 0.
                int addr = Convert.ToInt32(startingAddrIdentityItem?.Value);
                ModbusDataItemDefinition modbusDataItemDef = m_DataSource.ModbusConfiguration.GetDataItemDefinition(addr, (LocationType)Enum.Parse(typeof(LocationType), locationTypeIdentityItem?.Value));
                // When no configured item sits at that address and location, ModbusDataItemName is
                // set to an empty string rather than keeping its old name.
                string readItemName = "";
                ModbusDataItemDefinition modbusDataItemName = (ModbusDataItemDefinition)m_DataSource.ModbusConfiguration.GetDataItemDefinition("ModbusDataItemName");
                if (modbusDataItemDef != null)
                    readItemName = modbusDataItemDef.Name;
                if (modbusDataItemName != null)
                    modbusDataItemName.Value = readItemName;
            }
            catch (Exception e)
            {
                // Errors in the name lookup are only logged; the status of the write above is
                // returned unchanged.
                log.Error<Exception>("Exception Captured", e);
            }

            return status;
        }

        /// <summary>
        /// Updates coonection parameters if the starting address changes for parameters like baudrate,negotiated parity,stop bits and modbus address
        /// </summary>
        /// <param name="writeItemName"></param>
        /// <param name="value"></param>
        public void HandleDeviceDynamicConnection(string writeItemName, string value)
        {
            try
            {
                // The connection property changes are made on the result of Clone and applied
                // through SetConnectionParameters below.
                NamedProperties connectionproperty = m_DataSource.ConnectionProperties.Clone();
                if (writeItemName == "RS485BaudRateSetting" || writeItemName == "CommunicationsBaudRate")
                {
                    // The baud code is translated before storing, for example "3" becomes "9600".
                    // Parity and stop bits are stored as raw codes.
                    connectionproperty["BAUDRATE"] = GetBaudRateValue(value);
                }
                else if (writeItemName == "RS485ParitySetting" || writeItemName == "CommunicationsParity")
                {
                    connectionproperty["PARITY"] = value;
                }
                else if (writeItemName == "RS485StopBitsSetting" || writeItemName == "CommunicationsStopBits")
                {
                    connectionproperty["STOP_BITS"] = value;
                }
                else if (writeItemName == "ModbusSlaveAddress" || writeItemName == "Modbus_Address")
                {
                    connectionproperty["ADDRESS"] = value;
                }
                // The properties are applied before the channel is touched; for channels that are
                // not serial RTU or ASCII, this is the only change made.
                m_DataSource.SetConnectionParameters(connectionproperty);

                
                // Write calls this method only when the data source is a ModbusDataSource, so the
                // cast is not null on that path.
                ModbusDataSource modbusSource = m_DataSource as ModbusDataSource;
                if (modbusSource.Channel is ModbusSerialRTUChannel)
                {
                    ModbusSerialRTUChannel modbusRTUChannel = modbusSource.Channel as ModbusSerialRTUChannel;
                    if (modbusRTUChannel == null)
                        return;
                    if (writeItemName == "RS485BaudRateSetting" || writeItemName == "CommunicationsBaudRate")
                    {
                        // Convert.ToUInt16 throws for values above 65535, such as an untranslated
                        // code string of that size; the exception lands in the catch below after
                        // the properties have already been applied.
                        modbusRTUChannel.BaudRate = Convert.ToUInt16(connectionproperty["BAUDRATE"]);
                    }
                    if (writeItemName == "RS485ParitySetting" || writeItemName == "CommunicationsParity")
                    {
                        GetUpdatedParity(modbusRTUChannel, (string)connectionproperty["PARITY"]);
                    }
                    if (writeItemName == "RS485StopBitsSetting" || writeItemName == "CommunicationsStopBits")
                    {
                        GetUpdatedStopBits(modbusRTUChannel, (string)connectionproperty["STOP_BITS"]);
                    }
                    // The port is closed and reopened after every kind of change, including an
                    // address change that alters no channel field.
                    modbusRTUChannel.CloseSerialPort();
                    modbusRTUChannel.TryToReopenPort();
                }
                else if (modbusSource.Channel is ModbusSerialASCIIChannel)
                {
                    ModbusSerialASCIIChannel modbusASCIIChannel = modbusSource.Channel as ModbusSerialASCIIChannel;
                    if (modbusASCIIChannel == null)
                        return;
                    if (writeItemName == "RS485BaudRateSetting" || writeItemName == "CommunicationsBaudRate")
                    {
                        modbusASCIIChannel.BaudRate = Convert.ToUInt16(connectionproperty["BAUDRATE"]);
                    }
                    if (writeItemName == "RS485ParitySetting" || writeItemName == "CommunicationsParity")
                    {
                        GetUpdatedParity(modbusASCIIChannel, (string)connectionproperty["PARITY"]);

                    }
                    if (writeItemName == "RS485StopBitsSetting" || writeItemName == "CommunicationsStopBits")
                    {
                        GetUpdatedStopBits(modbusASCIIChannel, (string)connectionproperty["STOP_BITS"]);
                    }
                    modbusASCIIChannel.CloseSerialPort();
                    modbusASCIIChannel.TryToReopenPort();
                }
            }
            catch (Exception ex)
            {
                // Only the message is logged. The exception does not propagate, so the caller
                // continues.
                log.Error(ex.Message + " error while changing connection parameters dynamically");
            }
        }

        /// <summary>
        /// Gets the baud rate in string format
        /// </summary>
        /// <param name="newBaudRate"></param>
        /// <returns>new baudrate for serial port connection</returns>
        public string GetBaudRateValue(string newBaudRate)
        {
            // Codes "0" to "5" map to 1200, 2400, 4800, 9600, 19200 and 38400. Any other string is
            // returned unchanged, so a literal rate such as "9600" passes through.
            switch (newBaudRate)
            {
                case "0":
                    newBaudRate = "1200";
                    break;
                case "1":
                    newBaudRate = "2400";
                    break;
                case "2":
                    newBaudRate = "4800";
                    break;
                case "3":
                    newBaudRate = "9600";
                    break;
                case "4":
                    newBaudRate = "19200";
                    break;
                case "5":
                    newBaudRate = "38400";
                    break;
            }
            return newBaudRate;
        }

        /// <summary>
        /// Sets the channel parity from the given parity code
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="newParity"></param>
        public void GetUpdatedParity(ModbusSerialRTUChannel channel, string newParity)
        {
            // Codes "0", "1" and "2" give None, Odd and Even; any other code leaves m_PortParity
            // unchanged. The method writes the channel field directly and returns nothing.
            if (newParity == "0")
            {
                channel.m_PortParity = Parity.None;
            }
            else if (newParity == "1")
            {
                channel.m_PortParity = Parity.Odd;
            }
            else if (newParity == "2")
            {
                channel.m_PortParity = Parity.Even;
            }
        }

        /// <summary>
        /// Sets the channel parity from the given parity code
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="newParity"></param>
        public void GetUpdatedParity(ModbusSerialASCIIChannel channel, string newParity)
        {
            // Same mapping as the RTU overload, applied to the ASCII channel's field.
            if (newParity == "0")
            {
                channel.m_PortParity = Parity.None;
            }
            else if (newParity == "1")
            {
                channel.m_PortParity = Parity.Odd;
            }
            else if (newParity == "2")
            {
                channel.m_PortParity = Parity.Even;
            }
        }

        /// <summary>
        /// Sets the channel stop bits from the given stop bits code.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="newStopBits"></param>
        public void GetUpdatedStopBits(ModbusSerialRTUChannel channel, string newStopBits)
        {
            // Codes 0, 1 and 2 give One, One and Two; any other code leaves the stop bits
            // unchanged.
            if(newStopBits=="0")
                {
                    // On System.IO.Ports, a port cannot be opened with StopBits.None, so code 0
                    // uses one stop bit.
                    channel.m_PortStopBits = StopBits.One;
                }
                else if(newStopBits=="1")
                {
                    channel.m_PortStopBits=StopBits.One;
                }
                else if(newStopBits=="2")
                {
                    channel.m_PortStopBits=StopBits.Two;
                }
        }

        /// <summary>
        /// Sets the channel stop bits from the given stop bits code.
        /// </summary>
        /// <param name="channel"></param>
        /// <param name="newStopBits"></param>
        public void GetUpdatedStopBits(ModbusSerialASCIIChannel channel, string newStopBits)
        {
            // Same mapping as the RTU overload: codes "0" and "1" give One and "2" gives Two;
            // other codes leave the field unchanged.
            if(newStopBits=="0")
                {
                    channel.m_PortStopBits = StopBits.One;
                }
                else if(newStopBits=="1")
                {
                    channel.m_PortStopBits=StopBits.One;
                }
                else if(newStopBits=="2")
                {
                    channel.m_PortStopBits=StopBits.Two;
                }
        }
    }
}
