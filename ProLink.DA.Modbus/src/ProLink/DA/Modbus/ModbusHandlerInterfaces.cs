using System.IO;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads the items a register map names with this handler (readHandler="..."). The data source
    /// makes one instance per readHandlerSection entry.
    /// </summary>
    public interface IReadHandler
    {
        StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult result, out DiagnosticInfo diagnosticInfo);
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection);
        StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection, int address);
    }

    /// <summary>
    /// Writes the items a register map names with this handler (writeHandler="...").
    /// </summary>
    public interface IWriteHandler
    {
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo);
        StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo, int address);
    }

    /// <summary>
    /// Turns the bytes of a response, from the stream's position, into an item's value.
    /// </summary>
    public interface IDeviceToHostConverter
    {
        void Initialize();
        void Convert(MemoryStream messageStream, ref ModbusItemValueResult dataItem);
    }

    /// <summary>
    /// Turns an item's value into the bytes a write request carries.
    /// </summary>
    public interface IHostToDeviceConverter
    {
        void Initialize();
        void Convert(ModbusItemValue modbusItem, ref MemoryStream memStream);
    }
}
