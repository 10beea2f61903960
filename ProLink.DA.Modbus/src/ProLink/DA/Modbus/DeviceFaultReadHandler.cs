/*
 * Reduces a device's status registers to one DeviceFaultState value, returned under the name of
 * the first requested item. The constructor fills three dictionaries that map register names to
 * masks, choosing keys and masks by vendor, device type and software revision. Read then picks
 * which status items to fetch by device type: one alert summary item for the listed pluggable
 * types, three fixed registers for ZenbeLio5700, and otherwise the items listed in the
 * statusItemSection mapping. These are read through the base ReadHandler.Read and tested against
 * the masks or bit rules for that device type. If no item reads good, the value is NotConnected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using NLog;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// This read handler is used to read device status. Altough it's modbus register read, 
    /// the 'raw' values from the device will be formated in different way. All managment/critical device
    /// statuses are read and the aggregate value will be returned.
    /// </summary>
    public class DeviceFaultReadHandler : ReadHandler
    {

        #region Fields

        /// <summary>
        /// Bit masks for the ZenbeLio5700 path: any set bit in Register1, Register125 or
        /// Register126 that falls in its mask makes the whole device report Failure. Example:
        /// Register1 = 0x0004 has bit 2 set, which is in this mask, so the result is Failure.
        /// </summary>
        private const int TRANSMITTER_STATUS1_BITS = 1 << 0 | 1 << 2 | 1 << 3 | 1 << 4 | 1 << 6 | 1 << 7 | 1 << 10 | 1 << 11 | 1 << 12 | 1 << 14;

        private const int TRANSMITTER_STATUS125_BITS = 1 << 4 | 1 << 8 | 1 << 9 | 1 << 11 | 1 << 12 | 1 << 14 | 1 << 15;
        private const int TRANSMITTER_STATUS126_BITS = 1 << 3 | 1 << 8 | 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12;

        //Critical
        private readonly int TRANSMITTER_STATUS_CRITICAL_419 = 1 << 15;

        //Management
        private readonly int TRANSMITTER_STATUS_MATAINANCE_420 = 1 << 5 | 1 << 7;
        /// <summary>
        /// These maintenance masks are stored under RegisterNNN keys for devices that are not
        /// Endress_Hauser; in Read a register value matches when it shares any bit with its mask,
        /// which gives Alert.
        /// </summary>
        private readonly int TRANSMITTER_STATUS_MATAINANCE_421 = 1 << 1 | 1 << 4 | 1 << 5 | 1 << 6 | 1 << 13 | 1 << 15;
        private readonly int TRANSMITTER_STATUS_MATAINANCE_422 = 1 << 0 | 1 << 1 | 1 << 8;
        /// <summary>
        /// Not const because the constructor can replace this mask for the listed device type and
        /// revision pairs before storing it; C# allows a readonly field to be assigned in the
        /// constructor.
        /// </summary>
        private readonly int TRANSMITTER_STATUS_MATAINANCE_424 = 1 << 6 | 1 << 7 | 1 << 15;
        private readonly int TRANSMITTER_STATUS_MATAINANCE_433 = 1 << 3 | 1 << 5 | 1 << 6 | 1 << 8 | 1 << 9 | 1 << 10 | 1 << 11 | 1 << 12;

        /// <summary>
        /// Register1360 has only a maintenance mask, so bits set there can raise Alert but never
        /// Information or Failure.
        /// </summary>
        private readonly int TRANSMITTER_STATUS_MATAINANCE_1360 = 1 << 3 | 1 << 6 | 1 << 7;

        //Informational
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_419 = 1 << 10;
        /// <summary>
        /// An informational mask gives Information only when no maintenance or critical mask also
        /// matches, because Read checks it first and later matches overwrite the value.
        /// </summary>
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_420 = 1 << 0 | 1 << 1 | 1 << 2 | 1 << 3 | 1 << 13;
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_421 = 1 << 0 | 1 << 14;
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_422 = 1 << 6;
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_423 = 1 << 2;
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_424 = 1 << 2 | 1 << 3;

        /// <summary>
        /// Masks for the Endress_Hauser path: suffix 1 pairs with StatusRegister0, 2 with
        /// StatusRegister1 and 3 with StatusRegister2, in each of the three categories.
        /// </summary>
        private readonly int TRANSMITTER_STATUS_MATAINANCE_1 = 1 << 0 | 1 << 3 | 1 << 13;
        private readonly int TRANSMITTER_STATUS_MATAINANCE_2 = 1 << 5;
        private readonly int TRANSMITTER_STATUS_MATAINANCE_3 = 1 << 5 | 1 << 6 | 1 << 7 | 1 << 9 | 1 << 10 | 1 << 11 | 1 << 13 | 1 << 14;


        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_1 = 1 << 1 | 1 << 5 | 1 << 7 | 1 << 15;
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_2 = 1 << 4 | 1 << 6 | 1 << 7 | 1 << 8;
        private readonly int TRANSMITTER_STATUS_INFORMATIONAL_3 = 1 << 0 | 1 << 1 | 1 << 2;


        /// <summary>
        /// Each failure mask has one bit, so the all-bits test that Read applies to critical masks
        /// reduces to checking that bit; for example StatusRegister0 = 0x4001 has bit 14 set and
        /// ends as Failure.
        /// </summary>
        private readonly int TRANSMITTER_STATUS_Failed_1 = 1 << 14;
        private readonly int TRANSMITTER_STATUS_Failed_2 = 1 << 15;
        private readonly int TRANSMITTER_STATUS_Failed_3 = 1 << 8;


        /// <summary>
        /// All device critical statuses
        /// </summary>
        private readonly Dictionary<string, int> _CriticalStatusCollection = new Dictionary<string, int>();

        /// <summary>
        /// All management statuses
        /// </summary>
        private readonly Dictionary<string, int> _MaintenanceStatusCollection = new Dictionary<string, int>();

        /// <summary>
        /// Informational statuses
        /// </summary>
        private readonly Dictionary<string, int> _InfomationalStautsCollection = new Dictionary<string, int>();

        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        #endregion

        #region Constructor

        /// <summary>
        /// The dictionary keys must equal the item names in the results of the base read, because
        /// Read looks values up by these names and skips any key that has no result.
        /// </summary>
        public DeviceFaultReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            // Endress_Hauser devices use only the StatusRegister0 to StatusRegister2 keys, and the
            // early return keeps the RegisterNNN masks below out of their dictionaries.
            if (m_DataSource.Identity.VendorCode == Core.DeviceIdentity.DDVendorCode.Endress_Hauser)
            {
                _MaintenanceStatusCollection["StatusRegister0"] = TRANSMITTER_STATUS_MATAINANCE_1;
                _MaintenanceStatusCollection["StatusRegister1"] = TRANSMITTER_STATUS_MATAINANCE_2;
                _MaintenanceStatusCollection["StatusRegister2"] = TRANSMITTER_STATUS_MATAINANCE_3;

                _CriticalStatusCollection["StatusRegister0"] = TRANSMITTER_STATUS_Failed_1;
                _CriticalStatusCollection["StatusRegister1"] = TRANSMITTER_STATUS_Failed_2;
                _CriticalStatusCollection["StatusRegister2"] = TRANSMITTER_STATUS_Failed_3;



                _InfomationalStautsCollection["StatusRegister0"] = TRANSMITTER_STATUS_INFORMATIONAL_1;
                _InfomationalStautsCollection["StatusRegister1"] = TRANSMITTER_STATUS_INFORMATIONAL_2;
                _InfomationalStautsCollection["StatusRegister2"] = TRANSMITTER_STATUS_INFORMATIONAL_3;

                return;
            }

            // Register419 is keyed in both the critical and the informational dictionary: bit 15
            // means Failure and bit 10 means Information, so one register value feeds two
            // categories.
            _CriticalStatusCollection["Register419"] = TRANSMITTER_STATUS_CRITICAL_419;

            // For the two listed device type and software revision pairs, register 424 gets a
            // different maintenance mask; this has to run before the mask is stored, because the
            // dictionary keeps the int value and not a link to the field.
            if ((dataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.TransmitterDDType.NSR346a_RTI
                && dataSource.Identity.SoftwareRevision == 43) ||
                (dataSource.Identity.DeviceTypeCode == 65
                && dataSource.Identity.SoftwareRevision == 60))
            {
                TRANSMITTER_STATUS_MATAINANCE_424 = 1 << 2 | 1 << 4 | 1 << 8 | 1 << 9 | 1 << 13;
            }

            _MaintenanceStatusCollection["Register420"] = TRANSMITTER_STATUS_MATAINANCE_420;
            _MaintenanceStatusCollection["Register421"] = TRANSMITTER_STATUS_MATAINANCE_421;
            _MaintenanceStatusCollection["Register422"] = TRANSMITTER_STATUS_MATAINANCE_422;
            _MaintenanceStatusCollection["Register424"] = TRANSMITTER_STATUS_MATAINANCE_424;
            _MaintenanceStatusCollection["Register433"] = TRANSMITTER_STATUS_MATAINANCE_433;
            _MaintenanceStatusCollection["Register1360"] = TRANSMITTER_STATUS_MATAINANCE_1360;

            _InfomationalStautsCollection["Register419"] = TRANSMITTER_STATUS_INFORMATIONAL_419;
            _InfomationalStautsCollection["Register420"] = TRANSMITTER_STATUS_INFORMATIONAL_420;
            _InfomationalStautsCollection["Register421"] = TRANSMITTER_STATUS_INFORMATIONAL_421;
            _InfomationalStautsCollection["Register422"] = TRANSMITTER_STATUS_INFORMATIONAL_422;
            _InfomationalStautsCollection["Register423"] = TRANSMITTER_STATUS_INFORMATIONAL_423;
            _InfomationalStautsCollection["Register424"] = TRANSMITTER_STATUS_INFORMATIONAL_424;
        }

        #endregion

        #region Public

        /// <summary>
        /// The outcome depends on the device identity, not on the requested items: itemsToRead only
        /// supplies the name of the single returned value and must hold at least one item.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            var operationalItems = new ItemCollection();
            ItemValueResultCollection operationalItemResults = null;
            DiagnosticInfoCollection operationalDiags = null;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // These pluggable transmitter types are read through the single NE107AlertSummary
            // item.
            if (m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V1 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V2 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V3 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V3_5 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V4 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V5 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_2400_FT90_Pluggable ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.Forte_1700_2700_FT90_Pluggable_V2 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.Forte_1700_2700_FT90_Pluggable_V3 ||
                m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.Zenbelio_2700_6100_FT90_Pluggable)
            {
                operationalItems.Add(new Item(@"NE107AlertSummary"));
            }
            else if (m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.TransmitterDDType.ZenbeLio5700)
            {
                // The items are added in this order because the ZenbeLio5700 evaluation further
                // down reads the results by position 0, 1 and 2.
                operationalItems.Add(new Item(@"Register1"));
                operationalItems.Add(new Item(@"Register125"));
                operationalItems.Add(new Item(@"Register126"));
            }
            //DDParser will not process command register to get useful address,so get it from mapping
            else
            {
                // Every other device takes its status item list from the statusItemSection
                // configuration; if the StatusItemsCollection element is missing, the error is
                // logged and Read returns Good with empty values and diagnostics.
                var statusSection = (ConfigurationElement)m_DataSource.DeviceConfiguration.GetSection(@"statusItemSection");
                var statusElement = statusSection.GetElement(@"StatusItemsCollection");
                if (statusElement == null)
                {
                    log.Error($"Failed to get Status itm collection from the device {this.m_DataSource.Identity.DeviceName}");
                    return StatusCode.Good;
                }

                // Only ElementDefinition children are used, and each child's Name is looked up in
                // the Modbus configuration. A child with no definition is dropped, and one whose
                // lookup throws is logged and skipped, so fewer registers may be read than are
                // listed.
                foreach (var itemElement in statusElement.Children.OfType<ElementDefinition>())
                {
                    try
                    {
                        var dataItemDefinition = this.m_DataSource.ModbusConfiguration.GetDataItemDefinition(itemElement.Name);
                        if (dataItemDefinition != null)
                            operationalItems.Add(new Item(dataItemDefinition.Name));
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured", ex);
                        continue;
                    }
                }
            }

            // The single result takes the name of the first requested item; any further requested
            // items get no result of their own.
            var statusItem = new ItemValueResult(itemsToRead[0].Name, (uint)StatusCode.GoodValue);

            // All the chosen status items are read in one base call, and its per-item results are
            // what the checks below inspect.
            StatusCode result = base.Read(context, operationalItems, out operationalItemResults, out operationalDiags);

            // A partial read still counts: if any status item came back good, the result is
            // promoted to Good, so the good registers are evaluated and the method returns Good.
            if (!StatusCode.IsGood(result))
            {
                if (operationalItemResults.Any(resultCollection => StatusCode.IsGood(resultCollection.StatusCode)))
                {
                    result = StatusCode.Good;
                }
            }

            if (StatusCode.IsGood(result))
            {
                if (m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.TransmitterDDType.ZenbeLio5700)
                {
                    // Each value must be convertible by Convert.ToInt32, and positions 0 to 2 line
                    // up with Register1, Register125 and Register126 as added above.
                    var regis1Value = Convert.ToInt32(operationalItemResults[0].Value);
                    var register125Value = Convert.ToInt32(operationalItemResults[1].Value);
                    var register126Value = Convert.ToInt32(operationalItemResults[2].Value);

                    // Example: Register1 = 0 and Register125 = 0x0010; bit 4 is in the Register125
                    // mask, so the device reports Failure even though Register1 is clear.
                    if ((regis1Value & TRANSMITTER_STATUS1_BITS) > 0 ||
                        (register125Value & TRANSMITTER_STATUS125_BITS) > 0 ||
                        (register126Value & TRANSMITTER_STATUS126_BITS) > 0)
                    {
                        statusItem.Value = (int)DeviceFaultState.Failure;
                    }
                    else
                    {
                        statusItem.Value = (int)DeviceFaultState.NoFailure;
                    }
                }
                else if (m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V1 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V2 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V3 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V3_5 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V4 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_1700_2700_FT90_Pluggable_V5 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.CoreMass_2400_FT90_Pluggable ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.Forte_1700_2700_FT90_Pluggable_V2 ||
                    m_DataSource.Identity.DeviceTypeCode == Core.DeviceIdentity.PluggableTransmitterDDType.Forte_1700_2700_FT90_Pluggable_V3)
                {//For FT90 Device Health(001925) Since need to returns the enum value,so we need to convert the returns value 
                 //manully according to the detailed returns value.
                    statusItem.Value = (int)DeviceFaultState.NoFailure;
                    //The value returns from device(primary_alert) is an int
                    int primaryHealthState = Convert.ToInt16(operationalItemResults[0].Value);
                    // The value was narrowed with Convert.ToInt16, which throws outside the Int16
                    // range. The tests then run in priority order: bit 0 or 1 gives Failed, else
                    // bit 2 gives FunctionCheck, bit 3 OutofSpecification and bit 4
                    // MaintenanceRequired, and with none of these it stays NoFailure. Example:
                    // 0x0C has bits 2 and 3 set and becomes FunctionCheck.
                    if ((primaryHealthState & 0x01) == 0x01 ||
                        (primaryHealthState & 0x02) == 0x02 ||
                        (primaryHealthState & 0x03) == 0x03)
                    {
                        statusItem.Value = (int)DeviceFaultState.Failed;
                    }
                    else if ((primaryHealthState & 0x04) == 0x04)
                    {
                        statusItem.Value = (int)DeviceFaultState.FunctionCheck;
                    }
                    else if ((primaryHealthState & 0x08) == 0x08)
                    {
                        statusItem.Value = (int)DeviceFaultState.OutofSpecification;
                    }
                    else if ((primaryHealthState & 0x10) == 0x10)
                    {
                        statusItem.Value = (int)DeviceFaultState.MaintenanceRequired;
                    }
                }
                else
                {
                    // Other devices start at NoFailure and run the informational, maintenance and
                    // critical checks in that order; each match overwrites the value, so the most
                    // severe matching category wins. Example: Register420 = 0x0021 matches
                    // informational bit 0, then maintenance bit 5, and ends as Alert.
                    statusItem.Value = (int)DeviceFaultState.NoFailure;

                    //Check informational statuses
                    foreach (var status in _InfomationalStautsCollection)
                    {
                        if (operationalItemResults.Contains(status.Key) && operationalItemResults[status.Key].Value != null)
                        {
                            var statusValue = 0;
                            // A value that does not parse as an int leaves statusValue at 0, so it
                            // matches no mask.
                            int.TryParse(operationalItemResults[status.Key].Value.ToString(), out statusValue);

                            // Any shared bit is enough here; unlike the critical check further
                            // down, not every bit of the mask has to be set.
                            if ((statusValue & status.Value) >= 1)
                            {
                                statusItem.Value = (int)DeviceFaultState.Information;
                            }
                        }
                    }

                    //Check maintenance statuses
                    foreach (var status in _MaintenanceStatusCollection)
                    {
                        if (operationalItemResults.Contains(status.Key) && operationalItemResults[status.Key].Value != null)
                        {
                            var statusValue = 0;
                            int.TryParse(operationalItemResults[status.Key].Value.ToString(), out statusValue);

                            if ((statusValue & status.Value) >= 1)
                            {
                                statusItem.Value = (int)DeviceFaultState.Alert;
                            }
                        }
                    }

                    //Check critical statuses
                    foreach (var status in _CriticalStatusCollection)
                    {
                        if (operationalItemResults.Contains(status.Key) && operationalItemResults[status.Key].Value != null)
                        {
                            var statusValue = 0;
                            int.TryParse(operationalItemResults[status.Key].Value.ToString(), out statusValue);

                            // A critical mask needs every one of its bits set; with a single-bit
                            // mask, such as bit 15 for Register419, this is the same as testing
                            // that bit.
                            if ((statusValue & status.Value) == status.Value)
                            {
                                statusItem.Value = (int)DeviceFaultState.Failure;
                            }
                        }
                    }
                }
            }
            else
            {
                // NotConnected is used only when the base read was not good and none of its items
                // read good.
                statusItem.Value = (int)DeviceFaultState.NotConnected;
            }

            values.Add(statusItem);

            // Only the status code of the first operational diagnostic is passed on, so
            // operationalDiags must hold at least one entry.
            diagnosticInfoCollection.Add(new DiagnosticInfo(operationalDiags[0].StatusCode));

            // The returned code can be Good even when the base read was not, because of the
            // partial-read promotion above.
            return result;
        }

        #endregion
    }
}
