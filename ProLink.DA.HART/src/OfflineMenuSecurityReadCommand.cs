/*
 * Reports one three-state offline password setting under the name of the first named item the
 * caller asked for. The value is derived from two fixed items, EnableDisplayOfflinePassword and
 * EnableDisplayPasswordval, which are read through ax. The caller's items supply only that name.
 * Any exception along the way is logged at Info level, and the status reached so far is returned.
 */
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART
{
    using System.Linq;
    public class OfflineMenuSecurityReadCommand : HartCommand
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="OfflineMenuSecurityReadCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The config.</param>
        /// <param name="channel">The channel.</param>
        public OfflineMenuSecurityReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        /// <summary>
        /// Reads the specified context.
        /// </summary>
        /// <param name="context">The context.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values.</param>
        /// <param name="diagnosticInfo">The diagnostic info.</param>
        /// <returns>The status of the read.</returns>
        /// <exception cref="System.ArgumentNullException"></exception>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            diagnosticInfo = new DiagnosticInfoCollection(); 
            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            try
            {
                // Only the first item with a non-empty name is used. If no item has one, nothing
                // is read and Good is returned with empty values.
                Item cInput = itemsToRead.FirstOrDefault(N => !string.IsNullOrEmpty(N.Name));
                if ((cInput == null) || (string.IsNullOrEmpty(cInput.Name)))
                    return status;
                
                ItemCollection tempItemsToRead = new ItemCollection();
                tempItemsToRead.Add(new Item("EnableDisplayOfflinePassword"));
                tempItemsToRead.Add(new Item("EnableDisplayPasswordval"));
                // values and diagnosticInfo are replaced by what this call hands back. The code
                // below takes index 0 as EnableDisplayOfflinePassword and index 1 as
                // EnableDisplayPasswordval, in the order they were added.
                status = ax.Read(context, tempItemsToRead, out values, out diagnosticInfo);
                ItemValueResult ivResult = new ItemValueResult();
                // Values are compared as strings. For example, Passwordval "0" with
                // OfflinePassword "0" gives 0, Passwordval "0" with any other OfflinePassword
                // gives 1, and any Passwordval other than "0" gives 2 whatever OfflinePassword
                // holds.
                if (values[1].Value.ToString() == "0")
                {
                    if (values[0].Value.ToString() == "0")
                    {
                        ivResult.Name = cInput.Name.ToString();
                        ivResult.Value = 0;
                    }
                    else
                    {
                        ivResult.Name = cInput.Name.ToString();
                        ivResult.Value = 1;
                    }
                }
                else
                {
                    ivResult.Name = cInput.Name.ToString();
                    ivResult.Value = 2;
                }
                // The derived item is appended after whatever the read left in values, so callers
                // should find it by name rather than by position.
                values.Add(ivResult);
            }
            catch (Exception ex)
            {
                // A missing index, a null Value or an exception from the read ends up here. It is
                // only logged, and status keeps what the read returned, or Good if the read had
                // not run.
                log.Info(ex.Message);
                
            }
            return status;

        }

        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
    }
}
