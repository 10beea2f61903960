using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Class ReadWriteHartUniversalModeCommand.
  /// </summary>
  public class ReadWriteHartUniversalModeCommand : HartCommand
  {
    #region Constructors

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    public ReadWriteHartUniversalModeCommand()
    { }

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">HART command parameter</param>
    /// <param name="channel">Channel instance that the this class will use</param>
    public ReadWriteHartUniversalModeCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
        : base(dataSource, tag, config, channel)
    { }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Write to the HART command
    /// </summary>
    /// <param name="context">OperationContext passed in from the application</param>
    /// <param name="itemsToWrite">Collection of items to write to</param>
    /// <param name="results">Collection of the parameters written in ItemValueResult format</param>
    /// <param name="diagnosticInfo">Not used</param>
    /// <returns></returns>
    public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite,
                                   out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
    {
      Guard.ArgumentNotNull(context, "context");
      Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

      StatusCode statusCode = StatusCode.Good;

      results = new ItemResultCollection();

      diagnosticInfo = null;

      var ModbusOverHartResults = new ItemValueResultCollection();
      var ModbusOverHartResultsDiagnosticInfo = new ItemResultCollection();

      var modbusOverHartItemsToWrite = new ItemValueCollection();
      var modbusOverHartItemsToRead = new ItemCollection();

      // Register access goes through Modbus-over-HART parameters. Data type 2 and starting address
      // 2555 select the register that holds the mode.
      ItemValue enumerationParam = new ItemValue("ModbusOverHartDataType");
      enumerationParam.Value = 2;
      ItemValue registerPointParam = new ItemValue("ModbusOverHartStartingAddress");
      registerPointParam.Value = 2555;
      ItemValue configDataParam = new ItemValue("ModbusDataValue");
      // Only the first item's value is written, and every item then gets the same status.
      configDataParam.Value = itemsToWrite[0].Value;

      modbusOverHartItemsToWrite.Add(enumerationParam);
      modbusOverHartItemsToWrite.Add(registerPointParam);
      modbusOverHartItemsToWrite.Add(configDataParam);

      // Data type, address and value go in one write, so this one call both selects the register
      // and stores the mode.
      statusCode = base.Write(context, modbusOverHartItemsToWrite, out ModbusOverHartResultsDiagnosticInfo, out diagnosticInfo);

      foreach (ItemValue itemToWrite in itemsToWrite)
      {
        var result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
        result.StatusCode = statusCode;
        results.Add(result);
      }
      return statusCode;
    }

    /// <summary>
    /// Read the Hart command and populate the HartCommand.Request
    /// </summary>
    /// <param name="context">OperationContext passed in from the application</param>
    /// <param name="itemsToRead">ItemCollection contains the Parameter to be read</param>
    /// <param name="values">Collection of the parameters values in ItemValueResult format</param>
    /// <param name="diagnosticInfo">Not used</param>
    /// <returns></returns>
    public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
                                   out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
    {
      Guard.ArgumentNotNull(context, "context");
      Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

      values = new ItemValueResultCollection();
      StatusCode statusCode = StatusCode.Good;
      diagnosticInfo = null;

      var ModbusOverHartResults = new ItemValueResultCollection();
      var ModbusOverHartResultsDiagnosticInfo = new ItemResultCollection();

      var modbusOverHartItemsToWrite = new ItemValueCollection();
      var modbusOverHartItemsToRead = new ItemCollection();

      ItemValue enumerationParam = new ItemValue("ModbusOverHartDataType");
      enumerationParam.Value = 2;
      ItemValue registerPointParam = new ItemValue("ModbusOverHartStartingAddress");
      registerPointParam.Value = 2555;

      modbusOverHartItemsToWrite.Add(enumerationParam);
      modbusOverHartItemsToWrite.Add(registerPointParam);

      // A read first writes the data type and address to select the register, then reads its
      // value. The status of that select write is not checked.
      base.Write(context, modbusOverHartItemsToWrite, out ModbusOverHartResultsDiagnosticInfo, out diagnosticInfo);

      modbusOverHartItemsToRead.Add(new Item("ModbusUInt16Value"));
      statusCode = base.Read(context, modbusOverHartItemsToRead, out ModbusOverHartResults, out diagnosticInfo);

      var result = new ItemValueResult();
      result.Name = itemsToRead[0].Name;
      // The single result takes the first requested name, so any other requested items get no
      // result.
      result.Value = ModbusOverHartResults[0].Value;
      values.Add(result);
      return statusCode;
    }

    /// <summary>
    /// This forwards to the collection Write and returns its status and item result.
    /// </summary>
    public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
    {

      ItemValueCollection itemValueCollection = new ItemValueCollection();
      itemValueCollection.Add(itemToWrite);
      StatusCode statusCode = StatusCode.Good;
      result = new ItemResult();
      diagnosticInfo = new DiagnosticInfo();
      ItemResultCollection results = new ItemResultCollection();
      DiagnosticInfoCollection diagnosticInfoCollection = new DiagnosticInfoCollection();
      statusCode = Write(context, itemValueCollection, out results, out diagnosticInfoCollection);
      foreach (ItemResult itemResult in results)
        result = itemResult;
            
      return statusCode;
    }

    #endregion Methods
  }
}
