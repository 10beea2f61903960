/*
 * Writes individual event-status bits. For each bit it reads the status word that holds the bit,
 * sets or clears the bit, and sends the result in a HART request. The collection Write first
 * builds a map from reply parameter name to updated status word. It calls base.Read once per word,
 * and any later bit in the same word is applied to the stored value. It then assembles the request
 * from fixed tag values, written items, that map and a second base.Read for any remaining fields,
 * and sends it with ExecuteCommand. The single-item Write wraps its argument and forwards it to
 * the collection Write.
 */
using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using System.Collections.Generic;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Class EventStatusWriteHartCommand.
  /// </summary>
  public class EventStatusWriteHartCommand : HartCommand
  {
    #region Fields

    /// <summary>
    /// A request parameter with this name is sent with the tag's own value, even when that value is
    /// null, instead of being taken from the written items or read back.
    /// </summary>
    private readonly string TRANSACTION_COMMAND_NUMBER_PARAM = "TransactionCommandNumber";

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    public EventStatusWriteHartCommand()
    { }

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">HART command parameter</param>
    /// <param name="channel">Channel instance that the this class will use</param>
    public EventStatusWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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

      // keep a reference of all parameters so far
      Dictionary<string, object> parameterReferenceCollection = new Dictionary<string, object>();

      diagnosticInfo = null;

      // The map declared above is keyed by reply parameter name, so several bits that belong to
      // the same status word share one device read and build up in one value.
      foreach (ItemValue itemToWrite in itemsToWrite)
      {
        var itemResult = new ItemResult(new ItemIdentifier(itemToWrite.Name));
        results.Add(itemResult);

        HartParameterTag extendedParam = _tag.ExtendedReply.Find(itemToWrite.Name);
        if (extendedParam != null)
        {
          HartParameterTag replyParam = _tag.Reply.Find(extendedParam.Group);
          if (replyParam != null)
          {
            // Only the first bit of a word triggers a device read; if that read fails or its
            // results lack the name, nothing is stored and that word stays out of the map.
            if (!parameterReferenceCollection.ContainsKey(replyParam.Name))
            {
              ItemValueResultCollection tempParameter = null;
              DiagnosticInfoCollection tempDiag = null;
              var item = new ItemCollection();
              item.Add(new Item(replyParam.Name));
              statusCode = base.Read(context, item, out tempParameter, out tempDiag);
              if (StatusCode.IsGood(statusCode))
              {
                if (tempParameter.Contains(replyParam.Name))
                {
                  // Index picks the bit: index 3 gives eventBit 8, so writing 1 to a word read as
                  // 0x05 stores 0x0D, and writing 0 to 0x0D stores 0x05.
                  int eventBit = 1 << extendedParam.Index;
                  if (System.Convert.ToInt16(itemToWrite.Value) == 0)
                    parameterReferenceCollection.Add(replyParam.Name, System.Convert.ToInt32(tempParameter[replyParam.Name].Value) & ~eventBit);
                  else
                    parameterReferenceCollection.Add(replyParam.Name, System.Convert.ToInt32(tempParameter[replyParam.Name].Value) | eventBit);
                }
              }
            }
            else
            {
              // Later bits of an already-read word change the stored value, so when two items
              // target the same bit, the last item decides it.
              int eventBit = 1 << extendedParam.Index;
              if (System.Convert.ToInt16(itemToWrite.Value) == 0)
                parameterReferenceCollection[replyParam.Name] = System.Convert.ToInt32(parameterReferenceCollection[replyParam.Name]) & ~eventBit;
              else
                parameterReferenceCollection[replyParam.Name] = System.Convert.ToInt32(parameterReferenceCollection[replyParam.Name]) | eventBit;
            }
          }
        }

        // Items that match no extended reply, or whose word was already read, take the status of
        // the most recent read in this loop, or Good if no read has run.
        itemResult.StatusCode = statusCode;
      }

      // Fresh collections here mean this request and reply hold only the parameters added below.
      Request.Parameters = new HartParameterCollection();
      Response.Parameters = new HartParameterCollection();

      var hartItemReadCollection = new ItemCollection();

      //Fill parameter values in the HartCommand.Request
      foreach (HartParameterTag hrTag in _tag.Request)
      {
        // Fixed-value tags and the transaction parameter are copied as they stand and skip the
        // lookups below.
        if (hrTag.Name == TRANSACTION_COMMAND_NUMBER_PARAM || hrTag.Value != null)
        {
          var packetParameter = new HartParameter(hrTag.Name, hrTag.Length, hrTag.DataType, hrTag.Value);
          Request.Parameters.Add(packetParameter);
          continue;
        }

        var hartParameter = new HartParameter(hrTag.Name, hrTag.Length, hrTag.DataType);
        ItemValue storedParam = null;
        // The remaining fields are filled in this order: a value given directly in itemsToWrite,
        // then the updated status word from the map, then a device read.
        if (itemsToWrite.Contains(hrTag.Name))
        {
          storedParam = itemsToWrite[hrTag.Name];
          hartParameter.Value = storedParam.Value;
        }
        else
        {
          var hartItem = new Item(new ItemIdentifier(hrTag.Name));
          // A field that is not in the map is queued once and added with no value; the read below
          // fills it in place, since the same HartParameter object sits in Request.Parameters.
          if (!parameterReferenceCollection.ContainsKey(hrTag.Name) && !hartItemReadCollection.Contains(hartItem))
          {
            hartItemReadCollection.Add(hartItem);
          }
          else
          {
            hartParameter.Value = parameterReferenceCollection[hrTag.Name];
          }
        }
        Request.Parameters.Add(hartParameter);
      }

      // Read-back values fill only the parameters queued above, and a failed read stops the
      // write.
      if (hartItemReadCollection.Count > 0)
      {
        ItemValueResultCollection hartItemReadResults = null;
        DiagnosticInfoCollection hartItemReadDiagnostics = null;
        statusCode = base.Read(context, hartItemReadCollection, out hartItemReadResults, out hartItemReadDiagnostics);
        if (StatusCode.IsGood(statusCode))
        {
          foreach (HartParameter hp in Request.Parameters)
          {
            if (hartItemReadResults.Contains(hp.Name))
            {
              hp.Value = hartItemReadResults[hp.Name].Value;
            }
          }
        }
        else
        {
          return statusCode;
        }
      }

      // Response parameters are rebuilt from the Reply tags with names, lengths and types but no
      // values.
      foreach (HartParameterTag hrTag in _tag.Reply)
      {
        var hartParameter = new HartParameter(hrTag.Name, hrTag.Length, hrTag.DataType);
        Response.Parameters.Add(hartParameter);
      }

      // The returned status is that of ExecuteCommand; the per-item statuses in results reflect
      // only the reads in the first loop and are not updated here.
      statusCode = ExecuteCommand();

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
      // The collection Write adds one result per item, so the loop below leaves result as the
      // single entry; the collection's diagnostics are not copied, so diagnosticInfo stays the new
      // DiagnosticInfo.
      statusCode = Write(context, itemValueCollection, out results, out diagnosticInfoCollection);
      foreach (ItemResult itemResult in results)
        result = itemResult;

      return statusCode;
    }
    #endregion Methods
  }
}
