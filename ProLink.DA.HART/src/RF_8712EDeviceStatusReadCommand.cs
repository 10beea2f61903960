/*
 * Reduces a fixed set of device status flags to one severity code. Read asks the data source for
 * every name in the three category lists in a single batch, then scans the returned values. It
 * reports 1 if any critical flag is true, else 2 for a maintenance flag, else 3 for an advisory
 * flag, else 0. Every requested item receives that same code with a Good status, and the method
 * returns the status of the batch read. The requested names only decide how many results are
 * produced and what they are called.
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
    // For Pelvato 8712E
    public class RF_8712EDeviceStatusReadCommand : HartCommand
    {
        /// <summary>
        /// A true value for any of these names yields code 2, unless a critical name is also true.
        /// </summary>
        private readonly string[] _MaintenanceItems = new string[] { "GND_WIRE_FAULT",
                                                       "HIGH_PROCESS_NOISE",
                                                       "DIGITAL_TRIM_FAILURE",
                                                       "AUTO_ZERO_FAILURE",
                                                       "UNIV_TRIM_BAD",
                                                       "DAC_OUT_OF_RANGE",
                                                       "PULSE_OUTPUT_RNGDN_ERR",
                                                       "SENSOR_OUT_OF_RANGE",
                                                       "AO_OUT_OF_RANGE"};

        /// <summary>
        /// A true value for any of these names yields code 3, but only when no critical or
        /// maintenance name is true.
        /// </summary>
        private readonly string[] _AdvisoryItems = new string[] {"CONFIG_CHANGED",
                                                       "REVERSE_FLOW_DETECTED",
                                                       "EMPTY_PIPE_DETECTED",
                                                       "PVFixed_byDeviceStatus_3",
                                                       "PULSE_OUT_FIXED",
                                                       "FLOW_LIMIT_ALERT_1",
                                                       "FLOW_LIMIT_ALERT_2",
                                                       "TOTALIZER_LIMIT_ALERT1"};

        /// <summary>
        /// A true value for any of these names yields code 1, which outranks every other list.
        /// </summary>
        private readonly string[] _CriticalItems = new string[] { "ELECTRONICS_FAILURE",
                                                       "COIL_CURRENT_ZERO",
                                                       "ELEC_TEMP_OUT_OF_RANGE"};

        #region Constructors

        public RF_8712EDeviceStatusReadCommand()
        {
        }

        public RF_8712EDeviceStatusReadCommand(
            IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region HartCommand Implementation

        /// <summary>
        /// The guards throw before any device traffic when context is null or itemsToRead is null
        /// or empty.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
        
            ProLink.Core.Util.Guard.ArgumentNotNull(context, "context");
            ProLink.Core.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode _rootStatus = StatusCode.Good;
            values = new ItemValueResultCollection();

            ItemValueResultCollection _values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Twenty names are requested in list order: nine maintenance, eight advisory, then
            // three critical.
            ItemCollection _cmdItems = new ItemCollection();

            foreach (string x in _MaintenanceItems)
            {
                Item _it = new Item(x);
                _cmdItems.Add(_it);
            }

            foreach (string x in _AdvisoryItems)
            {
                Item _it = new Item(x);
                _cmdItems.Add(_it);
            }

            foreach (string x in _CriticalItems)
            {
                Item _it = new Item(x);
                _cmdItems.Add(_it);
            }


            // These flags are declared outside the per-item loop, so they carry over between
            // requested items; each pass scans the same results, so every requested item ends with
            // the same code.
            bool _crit = false;
            bool _maint = false;
            bool _advis = false;

            // A new OperationContext is used here instead of the caller's, and diagnosticInfo is
            // replaced by whatever the data source returns.
            _rootStatus = _dataSource.Read(new OperationContext(), _cmdItems, out _values, out diagnosticInfo);

            foreach (Item _it in itemsToRead)
            {
                var _def = Configuration.GetDataItemDefinition(_it.Name);
                ItemValueResult _value = new ItemValueResult(new ItemIdentifier(_it.Name));

                foreach (ItemValueResult _test in _values)
                {
                    // A true critical flag ends the scan early because nothing can outrank it; the
                    // else keeps a critical name from also being tested against the maintenance
                    // list.
                    if ((_CriticalItems.Contains(_test.Name) && Convert.ToBoolean(_test.Value)))
                    {
                        _crit = true;
                        break;
                    }
                    else if ((_MaintenanceItems.Contains(_test.Name) && Convert.ToBoolean(_test.Value)))
                    {
                        _maint = true;
                    }
                    if ((_AdvisoryItems.Contains(_test.Name) && Convert.ToBoolean(_test.Value)))
                    {
                        _advis = true;                    
                    }

                }
                // Example: GND_WIRE_FAULT and EMPTY_PIPE_DETECTED both true, with no critical
                // flag, gives 2, because maintenance is checked before advisory.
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
                // Each item's status is set to Good even when the batch read returned a bad root
                // status.
                _value.StatusCode = (uint)StatusCode.Good.Code;
                values.Add(_value);
            }

            // Only this returned status shows whether the batch read behind the severity codes
            // succeeded.
            return _rootStatus;
        }

        #endregion

    }
}
