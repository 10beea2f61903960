/*
 * Sends a HART command whose request carries configured values rather than the caller's values.
 * For each item it looks up the extended-request definition by name and builds a parameter from
 * that definition's name, length, type and value. The same parameter object is added to both the
 * request and the response lists, and a single command execution supplies the status.
 */
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.HART
{
    public class DiagnosticActionHartCommand : SimpleWriteHartCommand
    {
        public DiagnosticActionHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            ProLink.Core.Util.Guard.ArgumentNotNull(context, "context");
            ProLink.Core.Util.Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            results = new ItemResultCollection();

            diagnosticInfo = null;


            foreach (ItemValue itemValue in itemsToWrite)
            {
                var d = _tag.ExtendedRequest.Find(itemValue.Name);
                var param = new HartParameter(d.Name, d.Length, d.DataType);
                param.Value = d.Value;
                Request.Parameters.Add(param);
                Response.Parameters.Add(param);
            }
            return  ExecuteCommand();
        }

        }
}
