/*
 * Reduces a set of device alarm flags to one status code for each requested item. Read builds a
 * list of maintenance and informational flag tags and fetches them all in one Ux call. For each
 * requested item it then looks up the data item definition in Configuration. A definition value of
 * 1 is passed through; otherwise the first flag found set gives 2 for maintenance or 3 for
 * informational. The method returns the status of the flag read, while each item's result is
 * marked Good.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System.Linq;
using Ninject;

namespace ProLink.DA.HART
{
    public class DeviceStatusReadCommand : HartCommand
    {

        /// <summary>
        /// A set flag from this list yields 2 in Read. Names, numeric prefixes included, are
        /// matched exactly against the names in the read results.
        /// </summary>
        readonly string[] _MaintenanceItems =
                                {   "5_DriveGainOverrange","13_PossibleDataLoss","15_SlugFlow","1_PowerResetOccurred",
                                    "7_ExternalInputFailure","0_TempOutsideStdRange","1_LineDensityOutsideStdRange",
                                    "8_DiscreteBatchBatchTimeout","11_DiscreteBatchBatchOverrun","4_PaperOut",
                                    "5_MeterVerificationAtLastValue","6_SecurityBreach"
                                };
        readonly string[] _InformationalItems =
                                {
                                    "10_SimulationModeActive","0_PrimaryMaOutputSaturated","1_SecondaryMaOutputSaturated",
                                    "2_PrimaryMaOutputFixed","13_FrequencyOutputSaturated","EnableHARTBurstMode",
                                    "14_CalibrationInProgress","6_EnhancedDensityBadFit","2_D01Fixed","3_D02Fixed"
                                };

        public DeviceStatusReadCommand()
        {
        }

        public DeviceStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }
        #region IReadOperation Members

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Good;

            values = new ItemValueResultCollection();
            ItemValueResultCollection readValues = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection itemsToReadSource = new ItemCollection();
            foreach (string tag in _MaintenanceItems)
            {
                // Devices whose identity reports type code 0x41 skip this tag and
                // 10_SimulationModeActive below, so those tags are never read and cannot raise the
                // status.
                if (tag == "5_MeterVerificationAtLastValue" && DataSource.Identity.DeviceTypeCode == 0x41)
                    continue;
                Item item = new Item(tag);
                itemsToReadSource.Add(item);
            }

            foreach (string tag in _InformationalItems)
            {
                if (tag == "10_SimulationModeActive" && DataSource.Identity.DeviceTypeCode == 0x41)
                    continue;
                Item item = new Item(tag);
                itemsToReadSource.Add(item);
            }

            // One read covers all flags and uses a fresh context rather than the caller's. Its
            // diagnostics replace the empty collection created above, and its status becomes the
            // method's return value.
            result = Ux.Read(new OperationContext(), itemsToReadSource, out readValues, out diagnosticInfo);

            foreach (Item i in itemsToRead)
            {
                DataItemDefinition def = Configuration.GetDataItemDefinition(i.Name);
                ItemValueResult r = new ItemValueResult(new ItemIdentifier(i.Name));
                if (def != null)
                {
                    // A definition value of 1 skips the flag scan, and any other value runs it.
                    // Convert throws if def.Value cannot become an int.
                    int value = Convert.ToInt32(def.Value);
                    if (value == 1)
                    {
                        r.Value = value;
                    }
                    else
                    {
                        // The scan stops at the first true flag in readValues order. With results
                        // [15_SlugFlow=false, 2_D01Fixed=true, 4_PaperOut=true] the item gets 3,
                        // not 2. If no flag is true, or def is null, r.Value is left unset.
                        foreach (ItemValueResult v in readValues)
                        {
                            if (_MaintenanceItems.Contains(v.Name) && Convert.ToBoolean(v.Value) == true)
                            {
                                r.Value = 2;
                                break;
                            }
                            else if (_InformationalItems.Contains(v.Name) && Convert.ToBoolean(v.Value) == true)
                            {
                                r.Value = 3;
                                break;
                            }
                        }
                    }
                }
                r.StatusCode = StatusCode.Good;
                values.Add(r);
            }

            return result;
        }

        #endregion
    }
}
