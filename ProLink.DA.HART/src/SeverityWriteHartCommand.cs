/*
 * Writes alarm severity data with a HART command whose request is built from the command's request
 * tags. Writing AlarmIndexCode alone only stores it on the data source for later severity reads
 * and writes. Writing AlarmSeverityCode alone adds that stored index to the request. Each request
 * parameter takes its value from a written item, from a written item mapped through the extended
 * request, or from a data-source read. The reply layout is then added before ExecuteCommand runs.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{    
    public class SeverityWriteHartCommand : HartCommand
    {
        public SeverityWriteHartCommand()
        {
        }

        public SeverityWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {

        }

        #region IDataSource Methods

        /// <summary>
        /// Request.Parameters and Response.Parameters are appended to here, not replaced. Every
        /// item gets a Good result up front, and the outcome of any read or command is carried only
        /// by the returned status. diagnosticInfo comes back null.
        /// </summary>
        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            var status = StatusCode.Good;
            results = new ItemResultCollection();
            diagnosticInfo = null;

            // Populate our results with a good status
            foreach (var itemValue in itemsToWrite)
            {
                var result = new ItemResult(new ItemIdentifier(itemValue.Name), (uint)StatusCode.Good);
                results.Add( result );
            }
            if (itemsToWrite.Count == 1)
            {
                if (itemsToWrite.Contains("AlarmIndexCode"))
                {
                    // Convert.ToInt32 rounds halves to even and treats null as 0, so 2.5 gives 2,
                    // "7" gives 7 and a null value stores 0. No command is sent on this path.
                    _hartDataSource.AlarmIndexCode = Convert.ToInt32(itemsToWrite["AlarmIndexCode"].Value);
                    return status;
                }

                if (itemsToWrite.Contains("AlarmSeverityCode"))
                {
                    var alarmIndex = new ItemValue("AlarmIndexCode");
                    alarmIndex.Value = _hartDataSource.AlarmIndexCode;
                    // The AlarmIndexCode item is added to the caller's own itemsToWrite
                    // collection, so the request loop below finds it by name.
                    itemsToWrite.Add(alarmIndex);
                }
            }
                
            ItemCollection itemstoRead = new ItemCollection();

            foreach( var paramTag in _tag.Request )
            {
                ItemValue item = null;
                HartParameter param = null;

                if ( itemsToWrite.Contains( paramTag.Name ) )
                {
                    item = itemsToWrite[paramTag.Name];
                    param = new HartParameter( paramTag.Name, paramTag.Length, paramTag.DataType );
                }
                else
                {
                    // An extended-request entry whose Group equals the request tag name lets a
                    // differently named written item supply that parameter's value.
                    var found = _tag.ExtendedRequest.Find(
                        ( compareItem ) => { return compareItem.Group == paramTag.Name; } );
                    if ( found != null && itemsToWrite.Contains(found.Name) )
                    {
                        item = new ItemValue( paramTag.Name );
                        item.Value = itemsToWrite[ found.Name ].Value;
                        param = new HartParameter( paramTag.Name, paramTag.Length, paramTag.DataType );
                    }
                    else
                    {
                        // A parameter with no written source is added without a value for now and
                        // is filled from the batch read below.
                        param = new HartParameter( paramTag.Name, paramTag.Length, paramTag.DataType );
                        // Get the value of the param to write from the device
                        var itemValue = new Item(new ItemIdentifier(paramTag.Name));
                        itemstoRead.Add(itemValue);
                    }
                }

                if ( item != null )
                {
                    param.Value = item.Value;
                }

                Request.Parameters.Add( param );
            }

            // Check if we need more values
            if ( itemstoRead.Count > 0 )
            {
                ItemValueResultCollection itemResultCollection = null;
                DiagnosticInfoCollection diagCollection = null;
                status = _hartDataSource.Read( context, itemstoRead, out itemResultCollection, out diagCollection );
                // If the read fails, nothing is sent and the read status is returned.
                if ( !StatusCode.IsGood( status ) )
                {
                    return status;
                }
                if ( StatusCode.IsGood( status ) )
                {
                    // Only parameters whose names appear in the read results are updated. Any
                    // other parameter keeps the value it was given above.
                    foreach ( var param in Request.Parameters.Where( x => ( itemResultCollection.Contains( x.Name ) ) ) )
                    {
                        param.Value = itemResultCollection[param.Name].Value;
                    }
                }
            }
            
            // Construct our response
            foreach (var item in _tag.Reply)
            {
                var requestParam = new HartParameter(item.Name, item.Length, item.DataType);
                Response.Parameters.Add(requestParam);
            }

            // The command's status replaces the read status once the read has succeeded.
            status = ExecuteCommand();
            return status;
        }
        #endregion        
    }
}
