/*
 * Reads and writes Modbus data tunnelled through HART commands. Read takes the Modbus data type
 * and starting address from configuration and sends them as the request. It copies the reply
 * parameters the caller asked for, then decodes "ModbusDataValue" from the reply according to the
 * returned data type code. On a good status, SetModbusDataItemName looks for the Modbus
 * configuration entry at the returned address and records its name in "ModbusDataItemName".
 * ReadModbusOverHartDataItemNameCommand later reads that name. The two Write overloads send
 * caller-supplied values for the request tags, and the single-item overload delegates to the
 * collection overload.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using ProLink.DA.Modbus;
using System;
using System.Linq;

namespace ProLink.DA.HART
{
    public class ReadModbusOverHartCommand : HartCommand
    {
        /// <summary>
        /// The parameterized constructor replaces this default with the given data source cast to
        /// HartDataSource; SetModbusDataItemName reads _ModbusConfiguration from it.
        /// </summary>
        readonly HartDataSource _HartDataSource = new HartDataSource();
        static readonly Logger log = LogManager.GetCurrentClassLogger();

        public ReadModbusOverHartCommand()
        {
        }

        public ReadModbusOverHartCommand(IDataSource dataSource
            , HartCommandDefinition tag
            , HartConfiguration config
            , IChannel channel)
            : base(dataSource, tag, config, channel)
        {
           _HartDataSource = dataSource as HartDataSource;
        }

        /// <summary>
        /// Decodes the reply by the "ModbusHartDataType" code: "1" coil, "2" UInt16, "3" 32-bit
        /// from two words, "4" float. It returns null when the type parameter is missing or null,
        /// when the code is anything else, or when the matching value parameter is absent.
        /// </summary>
        private object GetModbusDataValue()
        {
            object modbusValue = null;
            HartParameter modbusType = null;
            
            if (Response.Parameters.Contains("ModbusHartDataType"))
            {
                modbusType = Response.Parameters.Find("ModbusHartDataType");
            }

            if (modbusType == null)
            {
                return modbusValue;
            }

            if (modbusType.Value == null)
            {
                return modbusValue;
            }

            switch (modbusType.Value.ToString())
            {
                case "1":
                    if (Response.Parameters.Contains("ModbusCoilValue"))
                    {
                        modbusValue = Response.Parameters.Find("ModbusCoilValue").Value;
                    }
                    break;

                case "2":
                    if (Response.Parameters.Contains("ModbusUInt16Value"))
                    {
                        modbusValue = Convert.ToUInt16(Response.Parameters.Find("ModbusUInt16Value").Value);
                    }
                    break;

                case "3":
                    // Device type 79 requires a 32 bit read which actually returns a 16 bit value. 
                    // Only 1 32 bit value is needed in the response. This is an exception event
                    if(DataSource.Identity.DeviceTypeCode == DeviceTypeCodes.CMFF  && Response.Parameters.Contains("ModbusUInt32Value_HiWord"))
                    {
                        // This single-word value survives only when no LoWord is in the reply;
                        // otherwise the combined value below replaces it.
                        modbusValue = Convert.ToUInt32(Response.Parameters.Find("ModbusUInt32Value_HiWord").Value);
                    }

                    if (Response.Parameters.Contains("ModbusUInt32Value_HiWord")
                        && Response.Parameters.Contains("ModbusUInt32Value_LoWord"))
                    {
                        HartParameter hi = Response.Parameters.Find("ModbusUInt32Value_HiWord");
                        HartParameter lo = Response.Parameters.Find("ModbusUInt32Value_LoWord");

                        int hiVal = Convert.ToInt32(hi.Value);
                        int loVal = Convert.ToInt32(lo.Value);

                        // Example: hi 0x0001 and lo 0x0002 give 0x00010002 (65538). The uint mask
                        // promotes the expression to long, so a HiWord of 0x8000 or more still
                        // yields a positive value, and the result is boxed as long.
                        modbusValue = ((hiVal << 16) & 0xFFFF0000) | (loVal & 0x0000FFFF);
                    }
                    break;

                case "4":
                    if (Response.Parameters.Contains("ModbusFloatValue"))
                    {
                        modbusValue = Convert.ToSingle(Response.Parameters.Find("ModbusFloatValue").Value);
                    }
                    break;
            }

            return modbusValue;
        }

        /// <summary>
        /// Sends one transaction and returns its status. values holds only the requested names
        /// found in the reply, plus "ModbusDataValue" when ExtendedReply defines it.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode result = new StatusCode(0);

            values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Setup our request parameters
            foreach (HartParameterTag paramTag in _tag.Request)
            {
                HartParameter parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);

                DataItemDefinition itemDef;
                // Only the tag named "ModbusHartDataType" takes the data type setting; every other
                // request tag is given the starting address setting.
                if (paramTag.Name == "ModbusHartDataType")
                {
                    itemDef = Configuration.GetDataItemDefinition("ModbusOverHartDataType");
                }
                else
                {
                    itemDef = Configuration.GetDataItemDefinition("ModbusOverHartStartingAddress");
                }

                // With no configuration definition, the parameter is sent with no value.
                if (itemDef != null)
                {
                    parameter.Value = itemDef.Value;
                }

                Request.Parameters.Add(parameter);
            }

            // Setup the response parameter expectations
            foreach (HartParameterTag rspTag in _tag.Reply)
            {
                HartParameter parameter = new HartParameter(rspTag.Name, rspTag.Length, rspTag.DataType);
                Response.Parameters.Add(parameter);
            }

            // After this call, the reply values are read from Response.Parameters by name.
            result = ExecuteCommand();

            // Get the actual value from the Response data using the 
            // names as reference in the requested item collection
            foreach (Item requestedItem in itemsToRead)
            {
                // The substitution below changes the reply parameter itself, so
                // SetModbusDataItemName then searches for the substituted address rather than 0,
                // provided "ModbusStartingAddress" was requested.
                HartParameter responseParameter = Response.Parameters.Find(requestedItem.Name);

                if (responseParameter != null)
                {
                    //Once Modbus STartingAddress is zero it returns as Addresses.EndOfAddresses, failing ItemValue guard statement.
                    if (responseParameter.Name == "ModbusStartingAddress" && (Convert.ToUInt32(responseParameter.Value) == 0)) 
                        responseParameter.Value = 127;

                    var newResponse = new ItemValueResult();
                    newResponse.Name = responseParameter.Name;
                    newResponse.Value = responseParameter.Value;
                    values.Add(newResponse);
                }
            }

            // Added even when decoding finds nothing, in which case its value is null.
            if(_tag.ExtendedReply.Find("ModbusDataValue") != null)
            {
                ItemValueResult dataValue = new ItemValueResult(new ItemIdentifier("ModbusDataValue"));
                dataValue.Value = GetModbusDataValue();
                values.Add(dataValue);
            }
            
            if (StatusCode.IsGood(result))
            {
                SetModbusDataItemName();
            }
            else
            {
                // A failed read sets "ItemNotFound", which the data item name command will not
                // find in the device configuration unless an element of that name exists.
                DataItemDefinition dataItemName = Configuration.GetDataItemDefinition("ModbusDataItemName");
                dataItemName.Value = "ItemNotFound";
            }

            return result;
        }

        /// <summary>
        /// Sets "ModbusDataItemName" to the first configured Modbus item whose address equals the
        /// reply's starting address and whose location type fits, or to "NotAvailable" if none
        /// fits. The name is left unchanged when the reply has no type or no starting address. Any
        /// exception is logged and swallowed, so Read still returns its status.
        /// </summary>
        private void SetModbusDataItemName()
        {
            try
            {

                HartParameter modbusType = null;
                if (Response.Parameters.Contains("ModbusHartDataType"))
                {
                    modbusType = Response.Parameters.Find("ModbusHartDataType");
                }

                if (modbusType == null)
                {
                    return;
                }

                if (modbusType.Value == null)
                {
                    return;
                }

                string responseTypeString = modbusType.Value.ToString();

                if (responseTypeString == null)
                {
                    return;
                }

                var startingAddressDataItemDef = Configuration.GetDataItemDefinition("ModbusStartingAddress");
                if (Response.Parameters.Contains("ModbusStartingAddress"))
                {
                    // 120 is kept only when the reply carries no value for the starting address.
                    Int32 modbusStartingAddress = 120;

                    HartParameter modbusStartAddress = Response.Parameters.Find("ModbusStartingAddress");
                    if (modbusStartAddress.Value != null)
                    {
                        modbusStartingAddress = Convert.ToInt32(modbusStartAddress.Value);
                    }

                    string coilVariableType = string.Empty;
                    // Coil locations can match only when the reply type code is "1"; registers and
                    // input bits match for any type.
                    if (responseTypeString == "1")
                    {
                        coilVariableType = "Coil";
                    }

                    var found = false;
                    DataItemDefinition modbusNameItemDef = Configuration.GetDataItemDefinition("ModbusDataItemName");

                    // Entries that are not ModbusDataItemDefinition are skipped, and the first
                    // match ends the search.
                    foreach (var item in _HartDataSource._ModbusConfiguration.GetSection("dataItemSection").Children.OfType<ConfigurationElement>())
                    {
                        var modbusItemDef = item as ModbusDataItemDefinition;
                        if (modbusItemDef != null && (modbusItemDef.Address == modbusStartingAddress))
                        {
                            if ((modbusItemDef.LocationType.ToString() == coilVariableType) ||
                                (modbusItemDef.LocationType.ToString() == "HoldingRegister") ||
                                (modbusItemDef.LocationType.ToString() == "InputRegister") ||
                                (modbusItemDef.LocationType.ToString() == "InputBit"))
                            {
                                found = true;
                                modbusNameItemDef.Value = modbusItemDef.Name;
                                break;
                            }
                        }
                    }

                    if (!found)
                    {
                        modbusNameItemDef.Value = "NotAvailable";
                    }
                }
            }
            catch (Exception e)
            {
                // Logged only; the exception does not reach Read.
                log.Error<Exception>("Exception Captured", e);
            }
        }

        /// <summary>
        /// Wraps the item in a one-element collection and returns the first result. diagnosticInfo
        /// stays null because the collection overload sets its diagnostics to null.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode code = StatusCode.Good;

            result = null;
            diagnosticInfo = null;

            var requestCollection = new ItemValueCollection();
            var responseCollection = new ItemResultCollection();
            var diagCollection = new DiagnosticInfoCollection();

            requestCollection.Add(itemToWrite);

            StatusCode statusCode = Write(context, requestCollection, out responseCollection, out diagCollection);

            if (responseCollection != null && responseCollection.Count > 0)
            {
                result = responseCollection[0];
            }

            if (diagCollection != null && diagCollection.Count > 0)
            {
                diagnosticInfo = diagCollection[0];
            }

            return statusCode;
        }

        /// <summary>
        /// Same request and reply setup as a read, but values come from itemsToWrite instead of
        /// configuration.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode result = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            foreach (ItemValue itemToWrite in itemsToWrite)
            {
                ItemResult itemResult = new ItemResult(new ItemIdentifier(itemToWrite.Name));
                results.Add(itemResult);
            }

            ItemCollection requestedItems = new ItemCollection();

            // Setup our request parameters
            foreach (HartParameterTag paramTag in _tag.Request)
            {
                ItemValue itemToWrite = null;
                HartParameter parameter = null;

                // Request tags not named in itemsToWrite add a null entry, keeping the tag order.
                if (itemsToWrite.Contains(paramTag.Name))
                {
                    itemToWrite = itemsToWrite[paramTag.Name];
                    parameter = new HartParameter(paramTag.Name, paramTag.Length, paramTag.DataType);
                }

                if (itemToWrite != null)
                {
                    parameter.Value = itemToWrite.Value;
                }

                Request.Parameters.Add(parameter);
            }

            // Setup the response parameter expectations
            foreach (HartParameterTag rspTag in _tag.Reply)
            {
                HartParameter parameter = new HartParameter(rspTag.Name, rspTag.Length, rspTag.DataType);
                Response.Parameters.Add(parameter);
            }

            try
            {
                // A thrown exception is logged and passed on to the caller.
                result = ExecuteCommand();
            }
            catch (Exception e)
            {
                log.Error<Exception>("Exception Captured", e);
                throw;
            }

            return result;
        }
    }
}
