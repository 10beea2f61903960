/*
 * Builds and sends a raw Preset Multiple Registers frame of 123 registers at register 8124 from a
 * dictionary of named values. Keys with a configured definition are encoded in dictionary order
 * with their data type's converter. Command has its first two bytes swapped and Argument_1 is
 * fully reversed. Then every item has its bytes swapped in pairs before it is appended to the
 * frame data. The data source's status is returned; a ConfigurationException is logged and
 * reported through result and diagnosticInfo.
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
    public class JFileStatusWriteHandler : WriteHandlerBase, IWriteHandler
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        public JFileStatusWriteHandler(IModbusDataSource dataSource)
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

            // Slave address, function code, start register and quantity are all fixed here rather
            // than taken from a definition.
            var request_frame = new ModbusFrame();
            request_frame.SlaveAddress = (byte)m_DataSource.Address;
            request_frame.FunctionCode = (byte)ModbusFunction.PresetMultipleRegisters;
            request_frame.Address = 8124;
            // Quantity is 123 whatever the encoded data length turns out to be.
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

                // Keys with no definition are skipped; the list keeps dictionary order, with no
                // sort by address.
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
                    // Combined with the pair swap below, Command's first pair ends in its original
                    // order: {0x01,0x02} becomes {0x02,0x01}, then {0x01,0x02} again.
                    if (itemDef.Name == "Command")
                    {
                        Byte swap1 = buffer[0];
                        buffer[0] = buffer[1];
                        buffer[1] = swap1;
                    }
                    if (itemDef.Name == "Argument_1")
                    {
                        // After the pair swap, a reversed 4-byte Argument_1 {1,2,3,4} goes through
                        // {4,3,2,1} to {3,4,1,2}: its two registers change places while each keeps
                        // its byte order.
                        Array.Reverse(buffer, 0, buffer.Length);
                    }

                    // Swaps each byte pair to flip the byte order of every 16-bit register; an
                    // odd-length buffer would index past its end at the last pair.
                    for (int AddressPairs = 0; AddressPairs < buffer.Length; AddressPairs += 2)
                    {
                        Byte swap1 = buffer[AddressPairs];
                        buffer[AddressPairs] = buffer[AddressPairs + 1];
                        buffer[AddressPairs + 1] = swap1;
                    }

                    // Nothing is trimmed here, so msIn.Length equals the buffer length.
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
