/*
 * Runs the defined HART command on each Read and maps reply parameters onto the requested item
 * names. The constructor fills Response.Parameters from GetReadParameterCollection. Read then
 * calls ExecuteCommand and looks each name up in Response.Parameters. If a name is not found
 * there, it falls back to an extended-reply tag whose Group names a parameter.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class SimpleReadHartCommand : HartCommand
    {
        public SimpleReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            //This is so we can cache multiple copies of the 0 command information.
            Response.Parameters = GetReadParameterCollection();
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;

            values = new ItemValueResultCollection();
            diagnosticInfo = null;         

            // The command runs before any lookup, even if no name will match. Its status is set on
            // every result and returned.
            status = ExecuteCommand();

            //instead of read and write items lets just match item names to parameters                                    
            foreach (Item i in itemsToRead)
            {
                HartParameter param = Response.Parameters.Find(i.Name);
                if (param != null)
                {
                    ItemValueResult ivResult = new ItemValueResult();
                    ivResult.Name = param.Name;
                    ivResult.Value = param.Value;
                    ivResult.StatusCode = status;
                    values.Add(ivResult);
                }
                else
                {
                    // Extended-reply items share a group parameter. For example, two items whose
                    // tags both name the same Group each receive that parameter's whole Value
                    // under their own requested names.
                    HartParameterTag extendedReply = _tag.ExtendedReply.Find(i.Name);
                    if (extendedReply != null)
                    {
                        HartParameter groupParam = Response.Parameters.Find(extendedReply.Group);
                        if (groupParam != null)
                        {
                            ItemValueResult ivResult = new ItemValueResult();
                            ivResult.Name = i.Name;
                            ivResult.Value = groupParam.Value;
                            ivResult.StatusCode = status;
                            values.Add(ivResult);
                        }
                    }
                }
            }


            // Names that match neither a parameter nor a found group are left out, so values may
            // have fewer entries than itemsToRead.
            return status;
        }
    }
}
