using Ninject;
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using System.Linq;

namespace ProLink.DA.HART
{
  /// <summary>
  /// Event Status for Hart command class definition
  /// </summary>
  public class EventStatusHartCommand : HartCommand
  {
    #region Fields

    private readonly HartParameterCollection _extendedReplyParameter;

    #endregion Fields

    #region Constructors

    /// <summary>
    /// Constructor for Hart command
    /// </summary>
    public EventStatusHartCommand()
    { }

    /// <summary>
    /// Constructor for Hart command
    /// </summary>
    /// <param name="dataSource">Datasource instance that this class should use</param>
    /// <param name="tag">Hart command parameter</param>
    /// <param name="config">Hart config</param>
    /// <param name="channel">Channel instance that the this class will use</param>
    public EventStatusHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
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
    /// Read the Event Status Hart command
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
        // Use the tag's configured value, or zero when none is set.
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
          HartParameterTag extendedParam = _tag.ExtendedReply.Find(result.Name);
          if (extendedParam != null)
          {
            // If the group parameter is missing from the reply, the item is left with no value.
            foundHartParameter = Response.Parameters.Find(extendedParam.Group);
            if (foundHartParameter != null)
            {
              // work with unsigned bits
              long intValue = System.Convert.ToInt32(foundHartParameter.Value);
              // Masking to 32 bits inside a long gives a non-negative value, so a negative Int32
              // group reads as its unsigned bit pattern.
              intValue = 0xFFFFFFFF & intValue;
              intValue = intValue & (1 << extendedParam.Index);
              // For a Bool tag the result is true or false. Otherwise it is the masked bit itself,
              // for example Index 3 set gives 8, not 1.
              if (extendedParam.DataType == "Bool")
                result.Value = (intValue != 0);
              else
                result.Value = intValue;
            }
          }
        }
      }
      return statusCode;
    }

    #endregion Methods
  }
}
