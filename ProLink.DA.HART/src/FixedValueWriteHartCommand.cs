/*
 * Writes through one HART command whose request parameters start from the command's write
 * parameter collection. Each written item sets the request parameter of the same name. When an
 * extended-request definition exists for the item, it can instead set the parameter named by that
 * definition's group, and it takes the definition's fixed value rather than the item's own. The
 * reply list is rebuilt from the reply definitions, the command runs once, and every item result
 * gets that one status. The single-item overload wraps its argument and delegates to the
 * collection overload.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class FixedValueWriteHartCommand : HartCommand
    {
        public FixedValueWriteHartCommand() { }

        public FixedValueWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            result = null;
            diagnosticInfo = null;

            ItemValueCollection itemsToWrite = new ItemValueCollection {itemToWrite};
            ItemResultCollection results;
            DiagnosticInfoCollection diagnosticInfos;
            // Delegates to the collection overload, which returns an empty diagnostics collection,
            // so diagnosticInfo stays null here.
            var sc = Write(context, itemsToWrite, out results, out diagnosticInfos);

            if (results != null && results.Count > 0)
            {
                result = results[0];
            }
            if (diagnosticInfos != null && diagnosticInfos.Count > 0)
            {
                diagnosticInfo = diagnosticInfos[0];
            }
            return sc;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            results = new ItemResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            Request.Parameters = GetWriteParameterCollection();
            foreach (ItemValue itemValue in itemsToWrite)
            {
                var result = new ItemResult(new ItemIdentifier(itemValue.Name));
                results.Add(result);
                var tag = _tag.ExtendedRequest.Find(compareItem => compareItem.Name == itemValue.Name);
                // Example: item "Span" has a definition with group "Limits" and value 5, and there
                // is no request parameter called "Span", so "Limits" is set to 5. An item matching
                // neither parameter name is skipped.
                var p = Request.Parameters.Find(itemValue.Name) ?? (tag != null ? Request.Parameters.Find(tag.Group) : null);
                if (p != null)
                    p.Value = tag == null ? itemValue.Value : tag.Value;
            }
            Response.Parameters.Clear();
            foreach (HartParameterTag tag in _tag.Reply)
            {
                HartParameter p = new HartParameter(tag.Name, tag.Length, tag.DataType);
                Response.Parameters.Add(p);
            }
            var sc = ExecuteCommand();

            foreach (ItemResult itemResult in results)
            {
                itemResult.StatusCode = sc;
            }
            
            return sc;
        }
    }
}
