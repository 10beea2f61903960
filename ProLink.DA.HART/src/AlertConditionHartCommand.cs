using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Alert Condition for Hart command class definition
  /// </summary>
  public class AlertConditionHartCommand : HartCommand
  {
    #region Fields

    /// <summary>
    /// Built once in the constructor from the extended reply definitions, one parameter per
    /// extended reply tag.
    /// </summary>
    private readonly HartParameterCollection _extendedReplyParameter;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor for Hart command
    /// </summary>
    public AlertConditionHartCommand()
    { }

    /// <summary>
    /// Constructor for Hart command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">Hart command parameter</param>
    /// <param name="config">Hart config</param>
    /// <param name="channel">Channel instance that the this class will use</param>
    public AlertConditionHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
        : base(dataSource, tag, config, channel)
    {
      // The response layout comes from the read parameter collection so that ExecuteCommand has
      // slots to decode the reply into.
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
    /// Read the Alert Condition Hart command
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

      //Fill parameter values in the HartCommand.Request
      foreach (HartParameterTag hrTag in _tag.Request)
      {
        var hartParameter = new HartParameter(hrTag.Name,
                                              hrTag.Length,
                                              hrTag.DataType);
        // A request tag without a configured value is sent as zero, so every request parameter
        // carries a value.
        if (hrTag.Value == null)
        {
          hartParameter.Value = 0;
        }
        else
        {
          hartParameter.Value = hrTag.Value;
        }
        Request.Parameters.Add(hartParameter);
      }

      foreach (Item itemToRead in itemsToRead)
      {
        // One result per requested item, in request order, is created before the command runs, so
        // items the reply does not cover still appear with no value.
        var result = new ItemValueResult(new ItemIdentifier(itemToRead.Name));

        values.Add(result);
      }
      statusCode = ExecuteCommand();

      // set value and status code for each read item
      foreach (ItemValueResult result in values)
      {
        HartParameter foundHartParameter = Response.Parameters.Find(result.Name);
        if (foundHartParameter != null)
        {
          result.Value = foundHartParameter.Value;
        }
        else
        {
          // A name that is not a reply parameter may be a single bit inside a group parameter
          // named by the extended reply tag.
          HartParameterTag extendedParam = _tag.ExtendedReply.Find(result.Name);
          if (extendedParam != null)
          {
            foundHartParameter = Response.Parameters.Find(extendedParam.Group);
            object groupValue = null;
            if (foundHartParameter != null)
            {
              groupValue = foundHartParameter.Value;
            }
            else if (extendedParam.Group.ToLower() == "specialgroup_commandstatusbyte")
            {
              // This special group has no reply parameter, so the bit is taken from the command's
              // response status code.
              groupValue = CommandResponseStatusCode;
            }
            else if (extendedParam.Group.ToLower() == "specialgroup_commanddevicestatusbyte")
            {
              groupValue = CommandDeviceStatusCode;
            }
            if (groupValue != null)
            {
              // Only the low 16 bits are kept before the bit test. For example, a group value of
              // 0x0012 with Index 4 gives 0x0010, so the result is true.
              int intValue = System.Convert.ToInt32(groupValue);
              intValue = 0xFFFF & intValue;
              intValue &= 1 << extendedParam.Index;
              result.Value = (intValue != 0);
            }
          }
        }
      }
      return statusCode;
    }

    #endregion Methods
  }
}
