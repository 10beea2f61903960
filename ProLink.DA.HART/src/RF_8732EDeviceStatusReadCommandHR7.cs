/*
 * Reduces a device's status flags to one severity code per requested item: 1 critical, 2
 * maintenance, 3 advisory, 0 none. Before the batch read, a data source reporting device type code
 * 111 changes the lists: the maintenance list loses its last entry and gains UNIV_TRIM_BAD, and
 * the critical list loses its last entry. This edit mutates instance fields and is guarded by
 * _itemsAdjusted, so it runs once per instance and later reads reuse the edited lists. Read then
 * requests all listed names in one call, and every requested item gets the same code with a Good
 * status.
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
    // For Pelvato 8732E
    public class RF_8732EDeviceStatusReadCommandHR7 : HartCommand

    {
        /// <summary>
        /// This field is not readonly because Read may rewrite it for device type 111. Its order
        /// matters, since the final entry is the one removed.
        /// </summary>
        private string[] _MaintenanceItems = new string[] { "SENSOR_OUT_OF_RANGE",
                                                       "GND_WIRE_FAULT",
                                                       "HIGH_PROCESS_NOISE",
                                                       "DIGITAL_TRIM_FAILURE",
                                                       "AUTO_ZERO_FAILURE",
                                                       "ELECTRODE_RESIST_ERR",
                                                       "COIL_RESIST_ERR",
                                                       "COIL_INDUCT_ERR",
                                                       "AO_FB_ERR",
                                                       "INT_FLOW_SIM_TEST_FAILED",
                                                       "ELECTRODE_COAT_LIM_2",
                                                       "COIL_POWER_LIMIT",
                                                       "AO_COMM_ERROR",
                                                       "COIL_OVER_CURRENT",
                                                       "AO_SATURATED",
                                                       "AO_OUT_OF_RANGE",
                                                       "PULSE_OUTPUT_SAT_ERR",
                                                       "ELECTRODE_SATURATED",
                                                       "HIGH_FREQUENCY_AUTO_ZERO_SATURATED"};

        /// <summary>
        /// Advisory names are the same for every device type; a true one yields 3 only if no
        /// critical or maintenance name is true.
        /// </summary>
        private readonly string[] _AdvisoryItems = new string[] { "PULSE_OUT_FIXED",
                                                       "FLOW_LIM_1",
                                                       "FLOW_LIM_2",
                                                       "TOTAL_LIM_1",
                                                       "ELECTRODE_COAT_LIM_1",
                                                       "REVERSE_FLOW_DETECTED",
                                                       "EMPTY_PIPE_DETECTED",
                                                       "DIAG_ANALOG_ALERT_ACTIVE",
                                                       "OUTPUT_AT_ALARM_LEVEL",
                                                       "DIAG_STATUS_ALERT_ACTIVE",
                                                       "DIG_IO_ACTIVE_1",
                                                       "DIG_IO_ACTIVE_2",
                                                       "PV_ANALOG_OUTPUT_FIXED",
                                                       "CONFIG_CHANGED"};

        /// <summary>
        /// For device type 111 the last entry, COIL_WIRING_FAULT, is dropped, so it is then neither
        /// requested nor treated as critical.
        /// </summary>
        private string[] _CriticalItems = new string[] { "ELECTRONICS_FAILURE",
                                                       "COIL_CURRENT_ZERO",
                                                       "ELEC_TEMP_OUT_OF_RANGE",
                                                       "COIL_WIRING_FAULT"};

        /// <summary>
        /// Set after the first edit. Without it, each call on a type 111 device would strip one
        /// more maintenance and critical name.
        /// </summary>
        private bool _itemsAdjusted = false;

        #region Constructors

        public RF_8732EDeviceStatusReadCommandHR7()
        {
        }

        public RF_8732EDeviceStatusReadCommandHR7(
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
            values = new ItemValueResultCollection();

            ItemValueResultCollection _values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection _cmdItems = new ItemCollection();

            // The identity is checked on every call, but the edit runs at most once for this
            // instance.
            if (DataSource.Identity.DeviceTypeCode == 111 && !_itemsAdjusted)
            {
                // Reverse, Skip(1), Reverse drops the final element: 19 maintenance names become
                // 18 by losing HIGH_FREQUENCY_AUTO_ZERO_SATURATED, and the next line brings the
                // count back to 19.
                _MaintenanceItems = _MaintenanceItems.Reverse().Skip(1).Reverse().ToArray();
                _MaintenanceItems = _MaintenanceItems.Concat(new string[] { "UNIV_TRIM_BAD" }).ToArray();
                // The critical list shrinks from 4 to 3, so a type 111 device is asked for 36
                // names instead of 37.
                _CriticalItems = _CriticalItems.Reverse().Skip(1).Reverse().ToArray();       
                _itemsAdjusted = true;
            }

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


            // These flags span all requested items; each pass scans identical results, so every
            // requested item receives the same code.
            bool _crit = false;
            bool _maint = false;
            bool _advis = false;

            // A fresh OperationContext is used rather than the caller's, and the data source's
            // diagnostics replace diagnosticInfo.
            _rootStatus = _dataSource.Read(new OperationContext(), _cmdItems, out _values, out diagnosticInfo);

            foreach (Item _it in itemsToRead)
            {
                var _def = Configuration.GetDataItemDefinition(_it.Name);
                ItemValueResult _value = new ItemValueResult(new ItemIdentifier(_it.Name));

                foreach (ItemValueResult _test in _values)
                {
                    // A true critical flag breaks out because it already decides the result; the
                    // else stops a critical name from also being tested as maintenance.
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
                // Example: CONFIG_CHANGED and AO_SATURATED both true gives 2; if COIL_CURRENT_ZERO
                // is also true, the result becomes 1.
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
                // Each item's status is Good whatever the batch read returned; only the method's
                // return value carries that status.
                _value.StatusCode = (uint)StatusCode.Good.Code;
                values.Add(_value);
            }

            return _rootStatus;
        }

        #endregion

    }
}
