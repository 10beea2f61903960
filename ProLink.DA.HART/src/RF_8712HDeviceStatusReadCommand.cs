/*
 * Reads a fixed set of device status flags from the data source in one batch and reduces them to a
 * single summary number: 1 if any critical flag is true, else 2 for maintenance, else 3 for
 * advisory, else 0. The three name lists serve twice, first to build the batch request and then to
 * classify each returned value by name. The caller's requested items only supply the names of the
 * results.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using GalravioDAHartDLLLib;
using System.Xml.Serialization;
using ProLink.DA;


namespace ProLink.DA.HART
{
    // For Pelvato 8712H
    public class RF_8712HDeviceStatusReadCommand : HartCommand
    {
        /// <summary>
        /// Short lists: 4 maintenance, 3 advisory and 3 critical flags, all read in one batch.
        /// </summary>
        private readonly string[] _maintenanceItems = new string[] {"SENSOR_OUT_OF_RANGE",
                                                       "DIGITAL_TRIM_FAILURE",
                                                       "AUTO_ZERO_FAILURE",
                                                       "PULSE_OUTPUT_SAT_ERR"};

        /// <summary>
        /// Advisory flags rank lowest and give 3 only when no maintenance or critical flag is true.
        /// </summary>
        private readonly string[] _advisoryItems = new string[] {"REVERSE_FLOW_DETECTED",
                                                       "EMPTY_PIPE_DETECTED",
                                                       "OUTPUT_AT_ALARM_LEVEL"};

        /// <summary>
        /// Any true name here outranks both other lists.
        /// </summary>
        private readonly string[] _criticalItems = new string[] {"ELECTRONICS_FAILURE",
                                                       "COIL_CURRENT_ZERO",
                                                       "ELEC_TEMP_OUT_OF_RANGE"};

        #region Constructors

        public RF_8712HDeviceStatusReadCommand()
        {
        }

        /// <summary>
        /// Read uses _dataSource and Configuration from the base class, which this constructor
        /// passes in.
        /// </summary>
        public RF_8712HDeviceStatusReadCommand(
            IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region HartCommand Implementation

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
        
            ProLink.Core.Util.Guard.ArgumentNotNull(context, "context");
            ProLink.Core.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode _rootStatus = StatusCode.Good;
            // Gets exactly one entry per requested item, in request order.
            values = new ItemValueResultCollection();

            ItemValueResultCollection _values = new ItemValueResultCollection();
            // Assigned because out parameters must be set; the read below replaces it with the
            // data source's diagnostics.
            diagnosticInfo = new DiagnosticInfoCollection();

            // Built in the order maintenance, advisory, critical: 4 + 3 + 3 = 10 items.
            ItemCollection _cmdItems = new ItemCollection();

            foreach (string x in _maintenanceItems)
            {
                Item _it = new Item(x);
                _cmdItems.Add(_it);
            }

            foreach (string x in _advisoryItems)
            {
                Item _it = new Item(x);
                _cmdItems.Add(_it);
            }

            foreach (string x in _criticalItems)
            {
                Item _it = new Item(x);
                _cmdItems.Add(_it);
            }


            // These start false on each call, so a flag from an earlier Read never carries over.
            bool _crit = false;
            bool _maint = false;
            bool _advis = false;

            // If this read returns fewer items, those flags count as not set and the summary can
            // fall to 0.
            _rootStatus = _dataSource.Read(new OperationContext(), _cmdItems, out _values, out diagnosticInfo);

            // The flags are shared across all requested items, so each gets the same value.
            foreach (Item _it in itemsToRead)
            {
                var _def = Configuration.GetDataItemDefinition(_it.Name);
                ItemValueResult _value = new ItemValueResult(new ItemIdentifier(_it.Name));

                // Values are scanned in the order the data source returns them, so an early true
                // critical flag leaves later maintenance and advisory flags unchecked without
                // changing the result of 1.
                foreach (ItemValueResult _test in _values)
                {
                    // The first true critical flag ends the scan and fixes the result at 1.
                    if ((_criticalItems.Contains(_test.Name) && Convert.ToBoolean(_test.Value)))
                    {
                        _crit = true;
                        break;
                    }
                    else if ((_maintenanceItems.Contains(_test.Name) && Convert.ToBoolean(_test.Value)))
                    {
                        _maint = true;
                    }
                    // A separate if rather than else if, so advisory names are tested even when
                    // the maintenance branch ran for the same value.
                    if ((_advisoryItems.Contains(_test.Name) && Convert.ToBoolean(_test.Value)))
                    {
                        _advis = true;                    
                    }

                }
                // Example: only REVERSE_FLOW_DETECTED true gives 3; SENSOR_OUT_OF_RANGE true as
                // well gives 2.
                if (_crit)
                {
                    _value.Value = 1;
                }
                else if (_maint)
                {
                    _value.Value = 2;
                }
                else if (_advis)
                {
                    _value.Value = 3;
                }
                else
                {
                    _value.Value = 0;
                }
                // Always good for each summary item; read failures show only in the returned
                // status.
                _value.StatusCode = (uint)StatusCode.Good.Code;
                values.Add(_value);
            }

            // The initial Good is always overwritten by the batch read, so this is exactly the
            // data source's status.
            return _rootStatus;
        }

        #endregion

    }
}
