using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Class HART7EventNotifyReadCommand.
  /// </summary>
  public class HART7EventNotifyReadCommand : HartCommand
  {
    #region Fields

    private readonly HartParameterCollection _extendedReplyParameter;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    public HART7EventNotifyReadCommand()
    { }

    /// <summary>
    /// Constructor for HART command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">HART command parameter</param>
    /// <param name="channel">Channel instance that the this class will use</param>
    public HART7EventNotifyReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
        : base(dataSource, tag, config, channel)
    {
      Response.Parameters = GetReadParameterCollection();
      _extendedReplyParameter = new HartParameterCollection();
      // Fill in extended reply, predefined parameters
      foreach (HartParameterTag extendedReplyParameter in _tag.ExtendedReply)
      {
        var hartParameter = new HartParameter(extendedReplyParameter.Name, extendedReplyParameter.Length,
                                             extendedReplyParameter.DataType);
        _extendedReplyParameter.Add(hartParameter);
      }
    }

    #endregion Constructors

    #region Methods

    /// <summary>
    /// Read the HART command and populate the response HartCommand class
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

      StatusCode statusCode = StatusCode.Good;

      values = new ItemValueResultCollection();
      diagnosticInfo = null;

      // The notify control is derived from the EventStatus value read through the base command,
      // not from this command's own reply.
      var eventStatusResults = new ItemValueResultCollection();
      var eventStatusItemsToRead = new ItemCollection();
      eventStatusItemsToRead.Add(new Item("EventStatus"));
      statusCode = base.Read(context, eventStatusItemsToRead, out eventStatusResults, out diagnosticInfo);
      if (statusCode != StatusCode.Good || eventStatusResults == null || eventStatusResults.Count == 0)
        return statusCode;

      // set value and status code for each read item
      var result = new ItemValueResult();
      result.Name = "HART7EventNotifyControl";
      // Only the low four bits count. For example, 0x25 masked with 0x0F gives 0x05, which is then
      // reported as 1, and 0x20 reports 0.
      result.Value = System.Convert.ToByte(eventStatusResults[0].Value) & 0x0F;
      // Go through the event status flags and see if any one is set. If so, then set
      // HARTEventNotifyControl.
      if (System.Convert.ToInt16(result.Value) != 0)
        result.Value = 1;
      values.Add(result);

      // Good is returned once the base read has succeeded.
      return StatusCode.Good;
    }

    #endregion Methods
  }
}
