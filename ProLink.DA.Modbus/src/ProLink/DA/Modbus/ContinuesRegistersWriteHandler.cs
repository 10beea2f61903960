/*
 * Turns a dictionary of named values into one holding-register write that covers several registers
 * in a row. Write checks that the item's value is a Dictionary<string, object>, builds the request
 * with BuildRequestModbusItem, sends it through the data source and copies the device's item
 * status into the result. BuildRequestModbusItem looks up each key in the Modbus configuration and
 * sorts the definitions found by address. It skips those sourced from "Application", encodes each
 * remaining value with its data type's converter and joins the bytes, starting at the lowest kept
 * address.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <remarks>
    /// This class is associated with the Modbus registers:
    /// 13000 - Descriptive Tag
    /// 13001 - Specific Model Number
    /// 13002 - Setup Date, Day and Month
    /// 13003 - Setup Date, Year
    /// 13004 - Sales Order Number
    /// 13005 - Firmware Version
    /// 13006 - Firmware Extended Version
    /// 13007 - Sensor Serial Number
    /// 13008 - Sensor Serial Number Extended
    /// 13010 - Internal Electronics Serial Number
    /// 13011 - Internal Electronics Serial Number Extended
    /// 13015 - Core Processor Boot Version
    /// 13016 - Core Processor Boot Extended Version
    /// </remarks>
    public class ContinuesRegistersWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public ContinuesRegistersWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
        }

        /// <summary>
        /// The overload with an explicit address is not supported; callers use the four-argument
        /// Write.
        /// </summary>
        public StatusCode Write(OperationContext context,
            ItemValue itemToWrite,
            out ItemResult result,
            out DiagnosticInfo diagnosticInfo,
            int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context,
                                ItemValue itemToWrite,
                                out ItemResult result,
                                out DiagnosticInfo diagnosticInfo)
        {
            // Every output starts as Good, so any path that leaves a field untouched reports
            // success for it.
            StatusCode serviceResult = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (UInt32)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                // A value that is not a name/value dictionary is rejected with Bad_TypeMismatch
                // before any device traffic.
                var dic_Values = itemToWrite.Value as Dictionary<string, object>;
                if (dic_Values == null)
                {
                    serviceResult = StatusCode.Bad;
                    result.StatusCode = StatusCode.Bad_TypeMismatch;
                    diagnosticInfo.StatusCode = StatusCode.Bad_TypeMismatch;
                    return serviceResult;
                }

                var itemReq = BuildRequestModbusItem(dic_Values, m_DataSource);

                ModbusItemResult mir = null;
                // The data source replaces diagnosticInfo, and serviceResult takes its return
                // status; the per-item status comes separately from mir.
                serviceResult = m_DataSource.Write(context, itemReq, out mir, out diagnosticInfo);
                result.StatusCode = (StatusCode)mir.StatusCode;
            }
            catch (ConfigurationException exception)
            {
                // When this catch runs, serviceResult has not been reassigned and stays Good, so
                // the failure shows only in result and diagnosticInfo.
                log.Error(exception);
                result.StatusCode = exception.StatusCode;
                diagnosticInfo = exception.DiagnosticInfo;
            }

            return serviceResult;
        }

        /// <summary>
        /// Keys with no configured definition are dropped, and any exception from a lookup is
        /// logged and that key skipped, so a dictionary with some unknown keys still yields a
        /// request built from the known ones.
        /// </summary>
        public static ModbusItemValue BuildRequestModbusItem(Dictionary<string, object> dicValues, IModbusDataSource dataSource)
        {
            List<ModbusDataItemDefinition> lstModbusItemDef = new List<ModbusDataItemDefinition>();

            //Filter modbus itemdefinition that in configuration.
            foreach (string keyName in dicValues.Select(pairKey => pairKey.Key))
            {
                //It will throw ConfigurationException if could not get.
                try
                {
                    // A null definition means the key is not a configured register item; the
                    // lookup is then repeated to add it.
                    if (dataSource.ModbusConfiguration.GetDataItemDefinition(keyName) == null)
                        continue;
                    lstModbusItemDef.Add(dataSource.ModbusConfiguration.GetDataItemDefinition(keyName));
                }
                catch (Exception exc)
                {
                    log.Error(exc);
                }
            }

            // Sorting makes byte order follow register order, whatever the dictionary order:
            // definitions at 13005 and 13000 are encoded as 13000 first, then 13005.
            List<ModbusDataItemDefinition> lstModbusDataItemFilteredSort = lstModbusItemDef.OrderBy(obj => obj.Address).ToList();

            //Now build a modbus request itemvalue.
            ModbusItemValue itemRequest = new ModbusItemValue();
            // The request tag is a new definition describing the whole block as one byte array,
            // not any single configured item.
            itemRequest.Tag = new ModbusDataItemDefinition();
            itemRequest.Tag.LocationType = LocationType.HoldingRegister;   //Get ByteArray
            itemRequest.Tag.DataType = "ByteArray";
            // -1 means no start address yet; the first kept definition in sorted order sets it. If
            // every definition is skipped, Address stays -1 and Length ends at 0.
            itemRequest.Tag.Address = -1;

            MemoryStream ms = new MemoryStream();

            foreach (ModbusDataItemDefinition itemDef in lstModbusDataItemFilteredSort)
            {
                // This checks itemDef, not the new request tag.
                if (itemDef.Source == "Application")
                {
                    continue;
                }

                if (itemRequest.Tag.Address == -1)
                {
                    itemRequest.Tag.Address = itemDef.Address;
                }

                // Each value is encoded on its own, with the converter the data source returns for
                // that item's DataType.
                ModbusItemValue itemValue = new ModbusItemValue(itemDef);
                itemValue.Value = dicValues[itemDef.Name];

                IHostToDeviceConverter conv = dataSource.GetHostToDeviceConvertor(itemDef.DataType);

                MemoryStream msIn = new MemoryStream();
                conv.Convert(itemValue, ref msIn);

                // Encoded items are appended back to back; no bytes are inserted for address gaps
                // between definitions.
                ms.Write(msIn.ToArray(), 0, (int)msIn.Length);
            }

            itemRequest.Value = ms.ToArray();
            // Length is the total byte count of the joined values, not a register count.
            itemRequest.Tag.Length = (int)ms.Length;

            return itemRequest;
        }
    }
}
