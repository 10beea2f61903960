using ProLink.Core;
using ProLink.Core.Util;
using System;
using System.Linq;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Alert Severity for Hart command
  /// </summary>
  public class AlertSeverityReadHartCommand : HartCommand
  {
    #region Fields

    private readonly HartParameterCollection _extendedReplyParameter;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor for Hart command
    /// </summary>
    public AlertSeverityReadHartCommand()
    { }

    /// <summary>
    /// Constructor for Hart command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">Hart command parameter</param>    
    /// <param name="channel">Channel instance that the this class will use</param>
    public AlertSeverityReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
    /// Read the Alert Severity Hart command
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

      foreach (Item itemToRead in itemsToRead)
      {
        var result = new ItemValueResult(new ItemIdentifier(itemToRead.Name));
        values.Add(result);
      }
      // The request is rebuilt on each read so that parameters do not pile up across calls.
      Request.Parameters.Clear();

      foreach (HartParameterTag hrTag in _tag.Request)
      {
        var hartParameter = new HartParameter(hrTag.Name,
                                              hrTag.Length,
                                              hrTag.DataType,
                                              hrTag.Value);
        Request.Parameters.Add(hartParameter);
      }

      statusCode = ExecuteCommand();

      // set value and status code for each read item
      foreach (ItemValueResult result in values)
      {
        HartParameter foundHartParameter = Response.Parameters.Find(result.Name);
        if (foundHartParameter != null)
        {
          result.Value = foundHartParameter.Value;
          result.StatusCode = statusCode;
        }
        else if (_tag.Reply.Count > 0)
        {
          HartParameterTag extendedParam = _tag.ExtendedReply.Find(result.Name);
          if (extendedParam != null)
          {
            // A missing group parameter makes the Convert below throw, because the next line uses
            // it without a null check.
            foundHartParameter = Response.Parameters.Find(extendedParam.Group);
            object pValue = null;
            // The tag's Value is the bit offset of the severity within the group. For example,
            // 0x0530 shifted by 4 gives 0x53, which masks to 3.
            pValue = Convert.ToInt16(foundHartParameter.Value) >> Convert.ToInt16(extendedParam.Value);
            // Mask out all but the last 4 bits
            pValue = Convert.ToInt16(pValue) & 0x0F;
            result.Value = pValue;
            result.StatusCode = statusCode;
          }
        }
        else
        {
          result.StatusCode = statusCode;
        }
      }
      return statusCode;

    }
    #endregion Methods
  }
}
