using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Class HART7EventNotifyWriteCommand.
  /// </summary>
  public class HART7EventNotifyWriteCommand : HartCommand
  {
    #region Constructors

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    public HART7EventNotifyWriteCommand()
    { }

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">HART command parameter</param>
    /// <param name="channel">Channel instance that the this class will use</param>
    public HART7EventNotifyWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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

      // A read followed by a write lets only the notify bit change, and the other EventStatus bits
      // are written back as they were read.
      var eventStatusResults = new ItemValueResultCollection();
      var eventStatusItemsToRead = new ItemCollection();
      eventStatusItemsToRead.Add(new Item("EventStatus"));
      statusCode = base.Read(context, eventStatusItemsToRead, out eventStatusResults, out diagnosticInfo);
      if (statusCode != StatusCode.Good)
      {
        foreach (ItemValue itemToWrite in itemsToWrite)
        {
          var itemResult = new ItemResult(new ItemIdentifier(itemToWrite.Name));
          itemResult.StatusCode = statusCode;
          results.Add(itemResult);
        }
        return statusCode;
      }

      const int eventBit = 0x01;
      var eventNotifyItemValues = new ItemValueCollection();
      var item = new ItemValue();
      item.Name = "EventStatus";
      // Only the first item's value is used. Zero clears bit 0 and any other value sets it, for
      // example 0x06 becomes 0x07.
      if (System.Convert.ToInt16(itemsToWrite[0].Value) == 0)
        item.Value = System.Convert.ToInt32(eventStatusResults[0].Value) & ~eventBit;
      else
        item.Value = System.Convert.ToInt32(eventStatusResults[0].Value) | eventBit;
      eventNotifyItemValues.Add(item);
      ItemResultCollection result;
      statusCode = base.Write(context, eventNotifyItemValues, out result, out diagnosticInfo);

      // Every requested item gets the status of the single EventStatus write.
      foreach (ItemValue itemToWrite in itemsToWrite)
      {
        var itemResult = new ItemResult(new ItemIdentifier(itemToWrite.Name));
        itemResult.StatusCode = statusCode;
        results.Add(itemResult);
      }
      return statusCode;
    }

    /// <summary>
    /// The single-item overload forwards to the collection overload, and its result and status
    /// come from that overload while its diagnostics stay at their new defaults.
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
      result = results[0];
      
      return statusCode;
    }
    #endregion Methods
  }
}
