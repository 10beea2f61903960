/*
 * Reads values addressed by a row and a column. For each requested item it resolves the
 * multi-index definition and follows its DataItem reference to the WriteRowItem, WriteColumnItem
 * and ReadItem definitions. It then sends two write frames and one read frame in a single bulk
 * exchange. The bytes returned for the read frame are decoded by the converter named in the read
 * item's definition. Each item gets one result and one diagnostic in request order, and the
 * returned code is the last status assigned, or Bad for an empty request.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Configuration;
using System.IO;
using NLog;

namespace ProLink.DA.Modbus
{
    public class MultiIndexedItemReadHandler : IReadHandler
    {
        #region Fields

        private readonly IModbusDataSource m_DataSource;
        public string Name { get; set; }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion


        #region Constructor

        public MultiIndexedItemReadHandler(IModbusDataSource dataSource)
        {
            m_DataSource = dataSource;
        }

        #endregion


        #region Public

        /// <summary>
        /// This handler does not support the address overload; it throws every time.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Single-item form: wraps the item in a collection and returns the first entry of each
        /// output.
        /// </summary>
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo)
        {
            ItemValueResultCollection valueCollection = null;
            DiagnosticInfoCollection diagnosticInfoCollection = null;

            ItemCollection valueToRead = new ItemCollection();
            valueToRead.Add(itemToRead);

            StatusCode code = Read(context, valueToRead, out valueCollection, out diagnosticInfoCollection);
            result = valueCollection[0];
            diagnosticInfo = diagnosticInfoCollection[0];

            return code;
        }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            StatusCode StatuCode = StatusCode.Bad;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // Step types for the bulk exchange, matched by position with the frame array: row
            // write, column write, then read. The same array is reused for every item.
            IOType[] exchangeSequence = new IOType[] { IOType.Write, IOType.Write, IOType.Read };

            foreach (Item itemToRead in itemsToRead)
            {
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo(StatusCode.Bad);
                ItemValueResult itemValueRetturned = new ItemValueResult(new ItemIdentifier(itemToRead.Name), (uint)StatusCode.Bad);
                itemValueRetturned.ClientHandle = itemToRead.ClientHandle;
                itemValueRetturned.ServerHandle = itemToRead.ServerHandle;

                try
                {
                    //Get ModbusItem
                    var itemDefinition = m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemToRead.Name) as ModbusMultiIndexDataItemDefinition;                    
                    //Get References To Definition Of Item And Of Index
                    var itemRef = itemDefinition.GetElement(@"DataItem") as ElementDefinition;   
                    var itemDataDefinition = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemRef.Value);

                    var readRef = itemDataDefinition.GetElement(@"ReadItem") as ElementDefinition;  
                    var writeRowRef = itemDataDefinition.GetElement(@"WriteRowItem") as ElementDefinition;
                    var writeColumnRef = itemDataDefinition.GetElement(@"WriteColumnItem") as ElementDefinition;

                    var readItem = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(readRef.Value);
                    var writeRowItem = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeRowRef.Value);
                    var writeColumnItem = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(writeColumnRef.Value);

                    var modbusWriteFrames = new ModbusFrame[3];
                    // Filled by the exchange through ref; only index 2, the read step, is decoded
                    // below, so it must stay in line with exchangeSequence.
                    var readFrames = new ModbusFrame[3];

                    // The row and column values come from the requested item's definition, while
                    // the registers they are written to come from the referenced definition.
                    modbusWriteFrames[0] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(writeRowItem, itemDefinition.Row));
                    modbusWriteFrames[1] = m_DataSource.GetModbusWriteFrame(new ModbusItemValue(writeColumnItem, itemDefinition.Column));
                    modbusWriteFrames[2] = m_DataSource.GetModbusReadFrame(new ModbusItem(readItem));

                    // All three frames go to BulkDataExchange in one call, in the order given by
                    // exchangeSequence; a value is decoded only if the whole exchange is good.
                    StatuCode = m_DataSource.BulkDataExchange(context, modbusWriteFrames, exchangeSequence, ref readFrames, out diagnosticInfo);
                    if (StatusCode.IsGood(StatuCode))
                    {
                        IDeviceToHostConverter converter = m_DataSource.GetDeviceToHostConvertor(readItem.DeviceToHostConverter);
                        // The raw bytes of the read response are wrapped in a stream so the
                        // converter can decode them into itemResult.
                        var stream = new MemoryStream(readFrames[2].Data);

                        var itemResult = new ModbusItemValueResult();
                        converter.Convert(stream, ref itemResult);

                        itemValueRetturned.Value = itemResult.Value;
                    }

                    // Timestamp and status are set whether or not the exchange was good, so a
                    // failed item still carries the time and the exchange's code.
                    itemValueRetturned.Timestamp = DateTime.Now;
                    itemValueRetturned.TimestampSpecified = true;
                    itemValueRetturned.QualitySpecified = false;

                    itemValueRetturned.StatusCode = (uint)StatuCode.Code;
                }
                catch (ConfigurationException ex)
                {
                    // Only ConfigurationException is caught here; other exceptions leave the loop
                    // and reach the caller.
                    log.Error(ex);
                    itemValueRetturned.StatusCode = (uint)ex.StatusCode;
                    diagnosticInfo = ex.DiagnosticInfo;
                }

                values.Add(itemValueRetturned);
                diagnosticInfoCollection.Add(diagnosticInfo);
            }

            return StatuCode;
        }
        #endregion
    }
}
