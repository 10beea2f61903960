/*
 * Defines what Modbus handlers, converters, frame builders and device finders need from a data
 * source: its register map and slave address, reads and writes of single items, item collections
 * and raw frames, batched frame exchange, converters looked up by name, and a name-keyed cache.
 * Every operation returns a StatusCode and passes per-item results and diagnostics back through
 * out parameters. Several overloads add an int address or a bool slot parameter to the same
 * operation.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// A Modbus data source as its handlers, converters, frame builders and device finders use
    /// it: the register map (ModbusConfiguration), the slave address, reads and writes of
    /// register items and raw frames, and the converters by name.
    /// </summary>
    public interface IModbusDataSource : IDataSource
    {
        string ConfigurationPath { get; set; }
        /// <summary>
        /// The new modifier hides the IDataSource member, so code that holds the object as
        /// IDataSource reaches that member and not this one.
        /// </summary>
        new NamedProperties ConnectionProperties { get; set; }
        int Address { get; set; }
        /// <summary>
        /// Only a getter is declared, so callers cannot replace the map through this interface.
        /// </summary>
        IModbusDeviceConfiguration ModbusConfiguration { get; }
        void Initialize();

        /// <summary>
        /// Callers need to check both the returned StatusCode and the out result, because each one
        /// reports its own status.
        /// </summary>
        StatusCode Read(OperationContext context, ModbusItem item, out ModbusItemValueResult result, out DiagnosticInfo info);
        StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection);
        StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection, int address);
        StatusCode Read(OperationContext context, ModbusItemCollection itemCollection, out ModbusItemValueResultCollection resultCollection, out DiagnosticInfoCollection infoCollection, bool slot);
        StatusCode Read(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo);
        StatusCode Read(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo, int address);
        StatusCode ReadSingleModbusItem(OperationContext context, ModbusItem item, out ModbusItemValueResult result, out DiagnosticInfo info);

        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address);
        StatusCode Write(OperationContext context, ModbusItemValue item, out ModbusItemResult result, out DiagnosticInfo info);
        StatusCode Write(OperationContext context, ModbusItemValue item, out ModbusItemResult result, out DiagnosticInfo info, int address);
        StatusCode Write(OperationContext context, ModbusFrame reqFrame, out ModbusFrame resFrame, out DiagnosticInfo diagnosticInfo);
        StatusCode Write(OperationContext context, ModbusItemValueCollection itemCollection, out ModbusItemResultCollection resultCollection, out DiagnosticInfoCollection infoCollection);

        ModbusFrame GetModbusReadFrame(ModbusItem item);
        ModbusFrame GetModbusReadFrame(ModbusItem item, int address);
        ModbusFrame GetModbusWriteFrame(ModbusItemValue item);
        ModbusFrame GetModbusWriteFrame(ModbusItemValue item, int address);
        /// <summary>
        /// responseItems is passed by ref, so an implementation may replace the caller's array as
        /// well as fill it, and requestTypes supplies an IOType next to the request frames.
        /// </summary>
        StatusCode BulkDataExchange(OperationContext context, ModbusFrame[] requestItems, IOType[] requestTypes, ref ModbusFrame[] responseItems, out DiagnosticInfo diagnosticInfo);
        StatusCode BulkDataExchange(OperationContext context, ModbusFrame[] requestItems, IOType[] requestTypes, ref ModbusFrame[] responseItems, out DiagnosticInfo diagnosticInfo, int address);

        /// <summary>
        /// Converters are found by name string, with one method for each direction.
        /// </summary>
        IHostToDeviceConverter GetHostToDeviceConvertor(string name);
        IDeviceToHostConverter GetDeviceToHostConvertor(string name);

        /// <summary>Values kept between handler calls (file transfer state, dynamic data types).</summary>
        void SetDatatoCache(string name, object value);
        /// <summary>
        /// Follows the try-get shape: the bool gives the outcome and the value comes back through
        /// the out parameter.
        /// </summary>
        bool GetDataFromCache(string name, out object value);
    }
}
