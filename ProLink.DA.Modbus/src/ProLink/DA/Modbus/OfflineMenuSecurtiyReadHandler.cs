/*
 * Reads two display security flags from the device and reduces them to one numeric code under the
 * first named requested item. The code is 0 when both flags are false, 1 when only the offline
 * flag is set, and 2 whenever the password value flag is set. The status starts as Bad and takes
 * the base read's status once that read runs. Errors inside the read are logged and the current
 * status is returned.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Util;
using System;
using System.Linq;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Reads array variables associated Offline Menu Security for communicating to a 5XXX transmitter
    /// </summary>
    public class OfflineMenuSecurtiyReadHandler : ReadHandler
    {
        /// <summary>
        /// Class-scoped NLog logger, used for the missing-item case and for caught exceptions.
        /// </summary>
        private static readonly NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();

        public OfflineMenuSecurtiyReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {

        }


        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            var status = StatusCode.Bad;
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            values = new ItemValueResultCollection();

            var _workingItems = new ItemCollection();
            try
            {
                // Items with a null or empty name are skipped; if every item is unnamed, the
                // method logs and returns Bad with empty values.
                var Iten = itemsToRead.FirstOrDefault(N => !string.IsNullOrEmpty(N.Name));

                if (Iten == null || string.IsNullOrEmpty(Iten.Name))
                {
                    _Log.Error("OfflineMenuSecurtiyReadHandler :: Read : Read item is not available");
                    return status;
                }
                _workingItems.Add(new Item("EnableDisplayOfflinePassword"));
                _workingItems.Add(new Item("EnableDisplayPasswordval"));
                // The base read replaces both out collections; the raw flag values are then replaced
                // by the computed code alone.
                status = base.Read(context, _workingItems, out values, out diagnosticInfoCollection);

                ItemValueResult value = new ItemValueResult();



                bool OfflineEnabled = false, OfflineEnabledvalue = false;
                // Each flag is parsed from its text, so "True" or "true" parses as true, and any
                // other text leaves the flag false.
                bool.TryParse(values[0].Value.ToString(), out OfflineEnabled);
                bool.TryParse(values[1].Value.ToString(), out OfflineEnabledvalue);
                // The password value flag takes priority: when it is true, the code is 2 whatever
                // the offline flag says.
                if (OfflineEnabledvalue == false)
                {
                    if (OfflineEnabled == false)
                    {
                     
                        value.Name = Iten.Name.ToString();
                        value.Value = 0;
                    }
                    else
                    {
                        
                        value.Name = Iten.Name.ToString();
                        value.Value = 1;
                    }
                }
                else
                {
                    value.Name = Iten.Name.ToString();
                    value.Value = 2;
                }

                values = new ItemValueResultCollection();
                values.Add(value);
                return status;
            }
            catch (Exception exp)
            {
                // Only the message is logged. Values and diagnostics keep whatever they held when
                // the exception was thrown, and the status is Bad unless the base read had already
                // returned.
                _Log.Error(exp.Message);
                return status;
            }

        }
    }
}
