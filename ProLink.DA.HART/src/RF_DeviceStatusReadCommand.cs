/*
 * Reduces a fixed set of HART device status flags to one severity number and reports that number
 * for every requested item. Read puts every name from the three flag tables into one list and
 * reads them in a single Ux.Read call. It then scans the returned values and maps them by
 * precedence: 1 for critical, 2 for maintenance, 3 for advisory, 0 for none. The requested items
 * supply only the names of the results, and the status of the flag read is what Read returns.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System.Linq;

namespace ProLink.DA.HART
{
    public class RF_DeviceStatusReadCommand : HartCommand
    {
        /// <summary>
        /// Flags that give level 2 when no critical flag is set.
        /// </summary>
        readonly string[] _MaintenanceItems =
                                {   "ElectronicsTempOutOfLimits_byStatus01_4",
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
                                };
        /// <summary>
        /// Flags that give level 3 when no critical or maintenance flag is set.
        /// </summary>
        readonly string[] _AdvisoryItems =
                                {
                                     "FlowSimulationMode_byStatus02_5",
                                     "FlowSignalInjection_byStatus02_4",
                                     "ProcessTempAboveSatSteamLimits_byStatus03_5",
                                     "ProcessTempBelowSatSteamLimits_byStatus03_4",
                                     "ProcessTempOutOfRange_byStatus03_6",
                                     "PVFixed_byDeviceStatus_3"
                                };
        /// <summary>
        /// Any set flag here gives level 1, the highest severity.
        /// </summary>
        readonly string[] _CriticalItems =
                                {
                                    "ElectronicsTempSenFailure_byStatus01_0",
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
                                    "ThermocoupleFailure_byStatus01_1",
                                };


        public RF_DeviceStatusReadCommand()
        {
        }

        /// <summary>
        /// Passes all four arguments to HartCommand; this class holds no state of its own beyond
        /// the three flag tables.
        /// </summary>
        public RF_DeviceStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }
        #region IReadOperation Members

        /// <summary>
        /// Guard requires a non-null context and a non-null, non-empty itemsToRead, so an empty
        /// request fails before any flag is read.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Good;

            values = new ItemValueResultCollection();
            ItemValueResultCollection readValues = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            // The source list holds 32 flag names, from 11 maintenance, 6 advisory and 15
            // critical, whatever items were requested.
            ItemCollection itemsToReadSource = new ItemCollection();
            foreach (string tag in _MaintenanceItems)
            {
                Item item = new Item(tag);
                itemsToReadSource.Add(item);
            }

            foreach (string tag in _AdvisoryItems)
            {
                Item item = new Item(tag);
                itemsToReadSource.Add(item);
            }

            foreach (string tag in _CriticalItems)
            {
                Item item = new Item(tag);
                itemsToReadSource.Add(item);
            }

            // Declared outside the item loop, so flags found for one item carry over to later
            // items; each item still gets the same result.
            bool hasCritical = false;
            bool hasMaintenance = false;
            bool hasAdvisory = false;

            // A fresh OperationContext is used here instead of the caller's, and the diagnostics
            // handed back to the caller are the ones this call returns.
            result = Ux.Read(new OperationContext(), itemsToReadSource, out readValues, out diagnosticInfo);

            foreach (Item i in itemsToRead)
            {
                DataItemDefinition def = Configuration.GetDataItemDefinition(i.Name);
                ItemValueResult r = new ItemValueResult(new ItemIdentifier(i.Name));
                // Each value goes through Convert.ToBoolean, which gives false for null and throws
                // for a value it cannot convert. For example, with LowLoopVoltage and
                // FlowSimulationMode both true and no critical flag, both hasMaintenance and
                // hasAdvisory end up set.
                foreach (ItemValueResult v in readValues)
                {
                    // Critical ends the scan at once because nothing can outrank it; the other
                    // flags keep scanning in case a critical one follows.
                    if (_CriticalItems.Contains(v.Name) && Convert.ToBoolean(v.Value) == true)
                    {
                        hasCritical = true;
                        break;
                    }
                    else if (_MaintenanceItems.Contains(v.Name) && Convert.ToBoolean(v.Value) == true)
                    {
                        hasMaintenance = true;
                    }
                    else if (_AdvisoryItems.Contains(v.Name) && Convert.ToBoolean(v.Value) == true)
                    {
                        hasAdvisory = true;
                    }
                }

                // Precedence decides the number, not how many flags are set. In the example above,
                // maintenance outranks advisory, so the result is 2; a single true critical flag
                // would give 1 however many other flags are set.
                if (hasCritical == true)
                {
                    r.Value = 1;
                }
                else if (hasMaintenance == true)
                {
                    r.Value = 2;
                }
                else if (hasAdvisory == true)
                {
                    r.Value = 3;
                }
                else
                {
                    // This is reached only when no flag in any table reads true, for instance when
                    // every value is false or null.
                    r.Value = 0;
                }

                // Good regardless of whether the flag read succeeded; the call result is returned
                // separately.
                r.StatusCode = StatusCode.Good;
                // Each requested item gets exactly one result, in request order, and every result
                // carries the same severity.
                values.Add(r);
            }

            // This is the status of the flag read, so a failed read shows up here even though each
            // item's own status is Good.
            return result;
        }

        #endregion
    }
}
