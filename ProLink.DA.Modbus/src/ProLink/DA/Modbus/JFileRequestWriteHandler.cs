/*
 * Builds and sends a raw Preset Multiple Registers frame starting at register 8001 from a
 * dictionary of named values. The fourth dictionary entry is the path. When it passes the length,
 * wildcard and device-type checks, the frame's Quantity is sized from the path and the Data bytes
 * are cut after their first zero and padded to even length. Otherwise Quantity is 123. Configured
 * keys are encoded in dictionary order, with byte-order changes for Command and Argument_1, and
 * joined into the frame data.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace ProLink.DA.Modbus
{
    public class JFileRequestWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public JFileRequestWriteHandler(IModbusDataSource dataSource)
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
            // This handler builds the frame itself, so it sets the slave address, function code,
            // start register and quantity here.
            var request_frame = new ModbusFrame();
            request_frame.SlaveAddress = (byte)m_DataSource.Address;
            request_frame.FunctionCode = (byte)ModbusFunction.PresetMultipleRegisters;
            request_frame.Address = 8001;

            // The fourth entry in the dictionary's enumeration order is taken as the path
            // candidate; its key must be "Data" for the sized case.
            var pathName = ((itemToWrite.Value as Dictionary<string, object>).ElementAt(3));
            var path = pathName.Value?.ToString();
            // 122 caps the path's byte count; a shorter path lowers it to its length plus one for
            // the terminator.
            var maximumDataSize = 122;
            // cmd is added to the path's register count to form Quantity; it stays 5 unless the
            // item path is JFileDirNext.
            var cmd = 5;
            var argOffset = 0;
            var dataSize = 0;
            // The sized case needs a path longer than 7 characters that does not end in "*.*" on a
            // device whose type code is not 72; any other case falls to the fixed Quantity of 123.
            if (pathName.Value != null && pathName.Key == "Data" && path.Length > 7 && !pathName.Value.ToString().EndsWith("*.*") && m_DataSource.Identity.DeviceTypeCode != 72)
            {
                // A 200-character path gives 201, which is not below 122, so the size stays 122:
                // 61 registers, Quantity 66 with cmd 5.
                dataSize = path.Length + 1;
                if (dataSize < maximumDataSize)
                {
                    maximumDataSize = dataSize;
                }
                if (((ItemIdentifier)itemToWrite).ItemPath == "JFileDirNext")
                {
                    // With cmd 1, the 10-character path from the example below gives Quantity 7
                    // instead of 11.
                    cmd = 1;
                }
                // Rounds the byte count, terminator included, up to whole registers: a 10-character
                // path gives 5 + 1 = 6 registers, so with cmd 5 the Quantity is 11.
                argOffset = maximumDataSize / 2;
                if ((maximumDataSize % 2) != 0)
                {
                    argOffset++;
                }
                request_frame.Quantity = (Int16)(cmd + argOffset);
            }
            else
            {
                // 123 is the largest register count one Preset Multiple Registers request may
                // carry under the Modbus standard.
                request_frame.Quantity = 123;
            }

            // Outputs start as Good; result keeps Good unless a ConfigurationException occurs,
            // since resp is never read.
            StatusCode serviceResult = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (UInt32)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                // The same value is cast again; a value that is not a dictionary returns
                // Bad_TypeMismatch here.
                var dic_Values = itemToWrite.Value as Dictionary<string, object>;
                if (dic_Values == null)
                {
                    serviceResult = StatusCode.Bad;
                    result.StatusCode = StatusCode.Bad_TypeMismatch;
                    diagnosticInfo.StatusCode = StatusCode.Bad_TypeMismatch;
                    return serviceResult;
                }

                // The definitions are not sorted, so the caller's key order decides the byte order
                // in the frame.
                List<ModbusDataItemDefinition> lstModbusItemDef = new List<ModbusDataItemDefinition>();
                //Filter modbus itemdefinition that in configuration.
                foreach (string keyName in dic_Values.Select(pairKey => pairKey.Key))
                {
                    if (m_DataSource.ModbusConfiguration.GetDataItemDefinition(keyName) != null)
                    {
                        lstModbusItemDef.Add(m_DataSource.ModbusConfiguration.GetDataItemDefinition(keyName));
                    }
                }

                List<ModbusDataItemDefinition> lstModbusDataItemFilteredSort = lstModbusItemDef.ToList();
                MemoryStream ms = new MemoryStream();

                ModbusFrame resp = null;
                foreach (ModbusDataItemDefinition itemDef in lstModbusDataItemFilteredSort)
                {
                    ModbusItemValue itemValue = new ModbusItemValue(itemDef);
                    itemValue.Value = dic_Values[itemDef.Name];

                    IHostToDeviceConverter conv = m_DataSource.GetHostToDeviceConvertor(itemDef.DataType);
                    MemoryStream msIn = new MemoryStream();
                    conv.Convert(itemValue, ref msIn);

                    byte[] buffer = msIn.ToArray();
                    // The same test as above, but checked on each item's name, so only the Data
                    // item is trimmed.
                    if (pathName.Value != null && itemDef.Name == "Data" && path.Length > 7 && !pathName.Value.ToString().EndsWith("*.*") && m_DataSource.Identity.DeviceTypeCode != 72)
                    {
                        buffer = TrimByteArray(buffer);
                    }
                    // Command's first two bytes are swapped; this needs at least two encoded
                    // bytes.
                    if (itemDef.Name == "Command")
                    {
                        Byte swap1 = buffer[0];
                        buffer[0] = buffer[1];
                        buffer[1] = swap1;
                    }
                    if (itemDef.Name == "Argument_1")
                    {
                        // Argument_1's encoded bytes are fully reversed: {1,2,3,4} goes out as
                        // {4,3,2,1}.
                        Array.Reverse(buffer, 0, buffer.Length);
                    }

                    if (pathName.Value != null && itemDef.Name == "Data" && path.Length > 7 && !pathName.Value.ToString().EndsWith("*.*") && m_DataSource.Identity.DeviceTypeCode != 72)
                    {
                        ms.Write(buffer, 0, buffer.Length);
                        // An odd trimmed length gets one zero byte so the data fills whole
                        // registers: 11 bytes become 12, or 6 registers.
                        if ((buffer.Length % 2) != 0)
                        {
                            ms.WriteByte(0);
                        }
                    }
                    else
                    {
                        // Other items are written at their full encoded length.
                        ms.Write(buffer, 0, (int)msIn.Length);
                    }
                }

                request_frame.Data = ms.ToArray();

                // The return status comes from the data source alone; diagnosticInfo is replaced
                // by its output.
                serviceResult = m_DataSource.Write(context, request_frame, out resp, out diagnosticInfo);
            }
            catch (ConfigurationException exception)
            {
                log.Error(exception);
                result.StatusCode = exception.StatusCode;
                diagnosticInfo = exception.DiagnosticInfo;
            }

            return serviceResult;
        }

        /// <summary>
        /// Keeps bytes up to and including the first zero and drops the rest: {0x41,0x42,0,0,0}
        /// becomes {0x41,0x42,0}. With no zero, the same array is returned, not a copy.
        /// </summary>
        private static byte[] TrimByteArray(byte[] input)
        {
            int firstZero = Array.IndexOf<byte>(input, 0);
            byte[] trimmedBytes;
            if (firstZero >= 0)
            {
                trimmedBytes = new byte[firstZero + 1];
                Array.Copy(input, trimmedBytes, firstZero + 1);
            }
            else
            {
                trimmedBytes = input;
            }
            return trimmedBytes;
        }
    }
}
