/*
 * Builds and sends a raw Preset Multiple Registers frame of 123 registers at register 7755 from a
 * dictionary of named values. Keys with a configured definition are encoded in dictionary order
 * with their data type's converter. Command has its first two bytes swapped and Argument_1 and
 * Argument_2 are fully reversed, with no further pair swap. The bytes are joined into the frame
 * data and the data source's status is returned. A ConfigurationException is logged and reported
 * through result and diagnosticInfo.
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
    public class JFileWriteFileHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public JFileWriteFileHandler(IModbusDataSource dataSource)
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
            // The frame is fixed at register 7755 with Quantity 123, whatever the encoded data
            // length.
            var request_frame = new ModbusFrame();
            request_frame.SlaveAddress = (byte)m_DataSource.Address;
            request_frame.FunctionCode = (byte)ModbusFunction.PresetMultipleRegisters;
            request_frame.Address = 7755;
            request_frame.Quantity = 123;

            // Outputs start as Good; result keeps Good unless a ConfigurationException occurs,
            // since resp is never read.
            StatusCode serviceResult = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name), (UInt32)StatusCode.Good);
            diagnosticInfo = new DiagnosticInfo(StatusCode.Good);

            try
            {
                var dic_Values = itemToWrite.Value as Dictionary<string, object>;
                // A value that is not a name/value dictionary returns Bad_TypeMismatch before any
                // frame is sent.
                if (dic_Values == null)
                {
                    serviceResult = StatusCode.Bad;
                    result.StatusCode = StatusCode.Bad_TypeMismatch;
                    diagnosticInfo.StatusCode = StatusCode.Bad_TypeMismatch;
                    return serviceResult;
                }

                // Keys with no definition are skipped; the list keeps dictionary order, so the
                // caller's key order decides byte order.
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
                    // Command's first two bytes are swapped; this needs at least two encoded
                    // bytes.
                    if (itemDef.Name == "Command")
                    {
                        Byte swap1 = buffer[0];
                        buffer[0] = buffer[1];
                        buffer[1] = swap1;
                    }
                    if (itemDef.Name == "Argument_1" || itemDef.Name == "Argument_2")
                    {
                        // Both arguments are fully reversed: a 4-byte value {1,2,3,4} goes out as
                        // {4,3,2,1}.
                        Array.Reverse(buffer, 0, buffer.Length);
                    }
                    
                    // Nothing is trimmed, so msIn.Length equals the buffer length.
                    ms.Write(buffer, 0, (int)msIn.Length);
                }

                request_frame.Data = ms.ToArray();

                // diagnosticInfo is replaced by the data source's output, and its return status
                // becomes the method result.
                serviceResult = m_DataSource.Write(context, request_frame, out resp, out diagnosticInfo);
            }
            catch (ConfigurationException exception)
            {
                // Only ConfigurationException is caught; other exceptions leave the method.
                log.Error(exception);
                result.StatusCode = exception.StatusCode;
                diagnosticInfo = exception.DiagnosticInfo;
            }

            return serviceResult;
        }
    }
}
