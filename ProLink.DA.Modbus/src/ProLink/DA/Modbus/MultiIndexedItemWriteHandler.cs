/*
 * Writes one cell of a row-and-column table as a single bulk exchange. The requested item's
 * definition leads, through "DataItem", to a definition naming a row item, a column item and a
 * value item ("ReadItem"). Three Modbus write frames are built in order: the definition's Row, its
 * Column, and then the requested value. All three are sent in one BulkDataExchange call. result is
 * Good only when that call returns a good status.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.Modbus
{
    public class MultiIndexedItemWriteHandler : WriteHandlerBase, IWriteHandler
    {
        public MultiIndexedItemWriteHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {            
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address)
        {
            throw new NotSupportedException();
        }

        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            // retVal stays Bad unless the bulk exchange runs, and the method returns that
            // exchange's status.
            StatusCode retVal = StatusCode.Bad;
            result = null;
            diagnosticInfo = null;

            // diagnostics is copied into diagnosticInfo at the end, so every path, including the
            // catch, sets the out parameter.
            DiagnosticInfo diagnostics = new DiagnosticInfo(StatusCode.Bad);
            ItemValueResult itemResult = new ItemValueResult(new ItemIdentifier(itemToWrite.Name), (uint)StatusCode.Bad);
            itemResult.ClientHandle = itemToWrite.ClientHandle;
            itemResult.ServerHandle = itemToWrite.ServerHandle;

            try
            {
                ModbusMultiIndexDataItemDefinition modbusItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToWrite.Name as string) as ModbusMultiIndexDataItemDefinition;

                ElementDefinition dataItemDefinition = modbusItemDefinition.GetElement("DataItem") as ElementDefinition;
                ModbusDataItemDefinition modbusDataItem = m_DataSource.ModbusConfiguration.GetDataItemDefinition(dataItemDefinition.Value);

                ElementDefinition readIndexDefinition = modbusDataItem.GetElement("ReadItem") as ElementDefinition;
                ElementDefinition writeRowDefinition = modbusDataItem.GetElement("WriteRowItem") as ElementDefinition;
                ElementDefinition writeColumnDefinition = modbusDataItem.GetElement("WriteColumnItem") as ElementDefinition;

                ModbusDataItemDefinition indexedItemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(readIndexDefinition.Value);
                ModbusDataItemDefinition rowIndexDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeRowDefinition.Value);
                ModbusDataItemDefinition columnIndexDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeColumnDefinition.Value);

                // There is one IOType per frame, all writes, matching the three frames in count
                // and order.
                IOType[] ioType = new IOType[] { IOType.Write, IOType.Write, IOType.Write };
                ModbusFrame[] dtuFrames=new ModbusFrame[3];
                ModbusFrame[] responseFrames = new ModbusFrame[3];
                // result is created only after every configuration lookup succeeds; if a lookup
                // throws, result stays null.
                result = new ItemResult();
                result.Name = itemToWrite.Name;
                result.StatusCode = StatusCode.Bad;

                // Frames are built in the order row index, column index, value, matching ioType.
                dtuFrames[0] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(rowIndexDefinition, modbusItemDefinition.Row));
                dtuFrames[1] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(columnIndexDefinition, modbusItemDefinition.Column));
                // The value is written to the item named by "ReadItem", the same definition used
                // for reading the cell.
                dtuFrames[2] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(indexedItemDefinition, itemToWrite.Value));

                // Only the returned status decides the result; responseFrames is passed by ref but
                // not examined here.
                retVal = m_DataSource.BulkDataExchange(context, dtuFrames, ioType, ref responseFrames, out diagnostics);

                if (StatusCode.IsGood(retVal))
                {
                    result.StatusCode = StatusCode.Good;
                }
            }
            catch (ConfigurationException ex)
            {
                // After a ConfigurationException, result is null if the throw came before it was
                // created, otherwise Bad. retVal stays Bad unless the exchange had already
                // returned.
                itemResult.StatusCode = ex.StatusCode;
                diagnostics = ex.DiagnosticInfo;
            }

            diagnosticInfo = diagnostics;
            return retVal;
        }

    }
}
