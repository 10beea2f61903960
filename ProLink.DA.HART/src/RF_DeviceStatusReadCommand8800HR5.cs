/*
 * Summarises a device's status bits as a single severity code. Read requests every name from three
 * fixed category lists in one data source call, then scans the results for any true value.
 * Priority is critical (1) over maintenance (2) over advisory (3), with 0 when nothing is set. The
 * code is copied to each requested item with a Good status, and the batch read's status is
 * returned. The requested names are validated but only supply the identifiers of the output
 * entries.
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
    /// <summary>
    /// The category lists are readonly and never modified, so unlike a per-device-type variant, no
    /// state changes between reads.
    /// </summary>
    public class RF_DeviceStatusReadCommand8800HR5 : HartCommand
    {
        #region HR5 Device Status Items

        /// <summary>
        /// Twelve names; a true value for any of them yields 2 unless a critical name is also true.
        /// </summary>
        private readonly string[] _MaintenanceItems = new string[] {"ElectronicsTempOutOfLimits_byStatus01_4",
                                                       "ElectronicsTempAboveSensLimits_byStatus03_3",
                                                       "ElectronicsTempBelowSensLimits_byStatus03_2",
                                                       "FixedProcessTempActive_byStatus03_1",
                                                       "LFCutoffOverrange_byStatus01_5",
                                                       "LowLoopVoltage_byStatus02_3",
                                                       "LPFilterOverrange_byStatus01_6",
                                                       "InvalidConfiguration_byStatus01_3",
                                                       "TriggerOverrange_byStatus01_7",
                                                       "PVOutOfLimits_byDeviceStatus_0",
                                                       "PVAnalogOutputSat_byDeviceStatus_2",
                                                       "primary_variable_out_of_limits_string"};

        /// <summary>
        /// Eight names; a true value for any of them yields 3 only when no critical or maintenance
        /// name is true.
        /// </summary>
        private readonly string[] _AdvisoryItems = new string[] { "FlowSimulationMode_byStatus02_5",
                                                       "FlowSignalInjection_byStatus02_4",
                                                       "ProcessTempAboveSatSteamLimits_byStatus03_5",
                                                       "ProcessTempBelowSatSteamLimits_byStatus03_4",
                                                       "ProcessTempOutOfRange_byStatus03_6",
                                                       "PVFixed_byDeviceStatus_3",
                                                       "SMART_FLUID",
                                                       "configuration_changed_string"};

        /// <summary>
        /// Fifteen names; a true value for any of them yields 1 regardless of the other lists.
        /// </summary>
        private readonly string[] _CriticalItems = new string[] { "ElectronicsTempSenFailure_byStatus01_0",
                                                       "CoprocCoeffErr_byStatus00_3",
                                                       "OutputBoardElectronicsFailure_byStatus00_5",
                                                       "DigitalFilterErr_byStatus00_4",
                                                       "ElectronicsFailure_byStatus00_7",
                                                       "FactoryNonVolatileMemErr_byStatus02_0",
                                                       "NVMemoryErr_byStatus00_1",
                                                       "ProcTempElectFailure_byStatus03_7",
                                                       "RAMTestError_byStatus00_2",
                                                       "ROMChecksumErr_byStatus00_0",
                                                       "InternalCommFault_byStatus02_2",
                                                       "InternalSignalFault_byStatus02_1",
                                                       "SWDetectedError_byStatus00_6",
                                                       "TempConvErr_byStatus01_2",
                                                       "ThermocoupleFailure_byStatus01_1"};
        #endregion 

        #region Constructors

        public RF_DeviceStatusReadCommand8800HR5()
        {
        }

        public RF_DeviceStatusReadCommand8800HR5(
            IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region HartCommand Implementation

        /// <summary>
        /// The guards throw before any device access if context is null or itemsToRead is null or
        /// empty.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {

            ProLink.Core.Util.Guard.ArgumentNotNull(context, "context");
            ProLink.Core.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode _rootStatus = StatusCode.Good;
            values = new ItemValueResultCollection();

            ItemValueResultCollection _values = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // Thirty-five names are requested in one batch, in list order: 12 maintenance, 8
            // advisory, 15 critical.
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


            // These flags are declared once per call, not per item, so they accumulate; because
            // every pass reads the same results, all outputs share one code.
            bool _crit = false;
            bool _maint = false;
            bool _advis = false;

            // A new OperationContext is used instead of the caller's, and diagnosticInfo is
            // overwritten by the data source's diagnostics.
            _rootStatus = _dataSource.Read(new OperationContext(), _cmdItems, out _values, out diagnosticInfo);

            foreach (Item _it in itemsToRead)
            {
                var _def = Configuration.GetDataItemDefinition(_it.Name);
                ItemValueResult _value = new ItemValueResult(new ItemIdentifier(_it.Name));



                // Every returned value is checked until a critical one is found true. Result order
                // changes only where the scan stops, never which code wins.
                foreach (ItemValueResult _test in _values)
                {
                    // A true critical flag breaks out immediately; the else prevents the same
                    // entry from also being tested as maintenance.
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
                // Example: PVFixed_byDeviceStatus_3 true alone gives 3; with
                // LowLoopVoltage_byStatus02_3 also true, the result becomes 2.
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
                // The item's status is Good even if the batch read failed; the failure shows only
                // in the returned status.
                _value.StatusCode = (uint)StatusCode.Good.Code;
                values.Add(_value);
            }

            // This is the status of the single batch read.
            return _rootStatus;
        }

        #endregion
    }
}
