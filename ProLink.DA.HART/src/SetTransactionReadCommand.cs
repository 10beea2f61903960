using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System.Reflection;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Like SimpleTransactionReadCommand, but request fields not found on HartDataSource are read
    /// as items of the same name instead of through the cache or Modbus registers.
    /// </summary>
    public class SetTransactionReadCommand : HartCommand
    {
        public SetTransactionReadCommand()
        {

        }

        public SetTransactionReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {

        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null; 

            //In order to read the correct value out of the response we need to map our request item against the responses tag
            //this is achieved via the ItemValueResultCollection passed to this method.  itemsToRead needs to mirror that collection.
            foreach (Item item in itemsToRead)
            {
                ItemValueResult ivRead = new ItemValueResult(new ItemIdentifier(item.Name));
                values.Add(ivRead);
            }


            //generate the request collection based on the command we have been defined with.
            Request.Parameters = new HartParameterCollection();
            Response.Parameters = new HartParameterCollection();
            foreach (HartParameterTag tag in _tag.Request)
            {
                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType, tag.Value);

                //If this item is on our data source then lets just set the value
                PropertyInfo prop = typeof(HartDataSource).GetProperty(tag.Name);
                if (prop != null)
                {
                    // The data source value is also stored on the shared tag definition, so it
                    // persists on that tag after this read.
                    tag.Value = prop.GetValue(ax, null);
                    param.Value = tag.Value;
                }else if (tag.Name != "TransactionCommandNumber")
                {
                    //If the data item/tag name does not exist at the hart level, get that item at the modbus level
                    ItemValueResult ivReadRes = new ItemValueResult();
                    DiagnosticInfo diagReadInfo = new DiagnosticInfo();
                    // Any other field is filled by reading an item of the same name; its result
                    // replaces the tag default even when that read fails or yields null.
                    ax.Read(context, new Item(param.Name), out ivReadRes, out diagReadInfo);
                    param.Value = ivReadRes.Value;
                }

                Request.Parameters.Add(param);

            }
           
            foreach (HartParameterTag tag in _tag.Reply)
            {
                HartParameter param = new HartParameter(tag.Name, tag.Length, tag.DataType);
                Response.Parameters.Add(param);
            }

            // The request must be complete before this call, since ExecuteCommand sends
            // Request.Parameters and fills Response.Parameters.
            status = ExecuteCommand();

            //now we need to move our value from our response into our return values.
            foreach (ItemValueResult ivResult in values)
            {
                HartParameter param = Response.Parameters.Find(ivResult.Name);
                //If the parameter is null, then its possible that we are returning a two value tag
                if (param != null)
                {
                    ivResult.Value = param.Value;
                }
                else
                {
                    //we need to look up the 2 valued tags
                    HartParameterTag extendedReply = _tag.ExtendedReply.Find(ivResult.Name);
                    if (extendedReply != null)
                    {
                        //find the group parameter
                        param = Response.Parameters.Find(extendedReply.Group);
                        if (param != null)
                        {
                            ivResult.Value = param.Value;
                        }
                    }
                }
            }

            return status;
        }
    }
}
