/*
 * Reads identifying values from a connected device when constructed and decides whether online
 * meter verification applies to it. The constructor stores the device and runs Initialize.
 * Initialize reads the HART device ID and sensor serial number in one batch, then calls
 * SetOnlineSupported with the device type code and software revision, and then
 * VerifyChangesInRunNumber. SetOnlineSupported applies a per-type minimum revision. For devices
 * that do not match the "Is8XX" feature set, it also checks the attached core's type and revision
 * through GetCPDiagnostics. The run number item is chosen from the flag, so the flag must be
 * settled before the run number is read.
 */
using System;
using ProLink.Core;
using NLog;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class MVDeviceData
    {
        #region private fields
        /// <summary>
        /// Every read in this class goes through this device, and Initialize dereferences it at
        /// once, so a null device makes the constructor throw.
        /// </summary>
        private readonly ClientNDDADevice _device = null;

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region properties

        public string CPHartDeviceID { get; set; }
        public string SensorSerialNumber { get; set; }
        public int RunNumber { get; set; }
        /// <summary>
        /// Starts false and is only raised by SetOnlineSupported; VerifyChangesInRunNumber reads it
        /// to pick which counter to load.
        /// </summary>
        private bool isOnlineSupported = false;

        /// <summary>
        /// IsOnlineSupported should be returned based on the
        /// installed CP HART revision levels as defined in the design document
        /// DD116715. For 700 and 800 transmitters, the CP module HART revision
        /// can be changed by the customer by swapping CP module(s) between 800
        /// transmiters as needed. The isOnlineSupported variable is set to true
        /// or false in SetOnlineSupported method after reading the HART revision
        /// from the CP module. The IsOnlineSupported is get/set
        /// wrapper for isOnlineSupported variable to be used in other classes
        /// </summary>
        public bool IsOnlineSupported
        {
            get { return isOnlineSupported; }
            set { isOnlineSupported = value; }
        }
        #endregion

        #region constructor

        public MVDeviceData(ClientNDDADevice device)
        {
            this._device = device;
            // If the batch read in Initialize fails, the object is still created, with null ID and
            // serial, IsOnlineSupported false and RunNumber 0.
            Initialize();
        }
        #endregion

        #region private methods

        private void Initialize()
        {
            StatusCode status = StatusCode.Good;

            // get hartdevice, and device serial num
            ItemCollection items = new ItemCollection();
            string hartDevId = "700HartDevID";
            ProLink.Core.Item item;
            // The HART ID item name differs on "Is8XX" devices, and the same variable is reused
            // below to look up the result, so both steps stay consistent.
            if (_device.IsFeatureSetMatch("Is8XX"))
                hartDevId = "700HartDevID_700";

            item = new Item { Name = hartDevId };
            items.Add(item);

            item = new Item();
            // Vendor code 38 is tested first, so a device with vendor 38 and type 50 still reads
            // "SensorSerialNumber" rather than the UINT32 variant.
            if (_device.Identity.VendorCode == 38)
            {
                item.Name = "SensorSerialNumber";
            }
            else if (_device.Identity.DeviceTypeCode == 50)
            {
                item.Name = "SensorSerialNumber_UINT32";
            }
            else
            {
                item.Name = "SensorSerialNumber";
            }

            items.Add(item);

            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diagInfos = null;

            // Both items are read in one call; results are only used when the status is Good.
            status = _device.Read(
                    new OperationContext(),
                    items,
                    out results,
                    out diagInfos);

            if (status.Code != StatusCode.Good.Code)
            {
                // Returning here also skips SetOnlineSupported and the run number read, leaving
                // their defaults in place.
                return;
            }

            if (results.Contains(hartDevId))
            {
                this.CPHartDeviceID = Convert.ToString(results[hartDevId].Value);
            }

            // Only one serial item name was requested, so at most one of the following names is
            // present in the results.
            if (results.Contains("SensorSerialNumber"))
            {
                this.SensorSerialNumber = Convert.ToString(results["SensorSerialNumber"].Value);
            }
            if (results.Contains("SensorSerialNumber_UINT32"))
            {
                this.SensorSerialNumber = Convert.ToString(results["SensorSerialNumber_UINT32"].Value);
            }
           if (results.Contains("SensorSerialNumber"))
            {
                this.SensorSerialNumber = Convert.ToString(results["SensorSerialNumber"].Value);
            }

            // The flag must be set before VerifyChangesInRunNumber, which picks its item from it.
            SetOnlineSupported(_device.Identity.DeviceTypeCode, _device.Identity.SoftwareRevision);
            VerifyChangesInRunNumber();
        }

        /// <summary>
        /// Public, so callers can refresh RunNumber later. Any read exception is logged and
        /// swallowed, and RunNumber keeps its previous value.
        /// </summary>
        public void VerifyChangesInRunNumber()
        {
            try
            {
                //for online/offline MV - Slug/Slugcal the runNumber should point to online verification
                String itemMV =  isOnlineSupported ? "FCFVDatalog_RunNumber" : "FCFValidationCounter";
                this.RunNumber = _device.ReadValue<int>(itemMV);
            }
            catch (Exception e)
            {
                log.Error("Item Not found for online/offline meterverification runnumber", e);
            }
        }
        /// <summary>
        /// Revisions above 99 are scaled down by ten, so 530 becomes 53 and 535 becomes 53.5;
        /// either then passes the "&gt;= 53" test for types 36 to 42 and 361. Types 50 and 44 use a
        /// strict comparison, so type 50 at revision 35 fails and 36 passes. Type 22, types 70 to
        /// 76, and types 78 and 79 are always supported regardless of revision. Any type not listed
        /// stays false.
        /// </summary>
        public void SetOnlineSupported(int deviceTypeCode, decimal softwareRevision)
        {
            bool onlineSupport = false;
            if (softwareRevision > 99) softwareRevision /= 10;
            switch (deviceTypeCode)
            {
                case 36:
                case 37:
                case 38:
                case 39:
                case 41:
                case 42:
                case 361:
                    if (softwareRevision >= 53)
                        onlineSupport = true;
                    break;
                case 43:
                    if (softwareRevision >= 57)
                        onlineSupport = true;
                    break;
                case 52:
                    if (softwareRevision >= 38)
                        onlineSupport = true;
                    break;
                case 50:
                    if (softwareRevision > 35)
                        onlineSupport = true;
                    break;
                case 44:
                    if (softwareRevision > 30)
                        onlineSupport = true;
                    break;
                case 65:
                    if (softwareRevision >= 78)
                        onlineSupport = true;
                    break;
                case 22:
                    onlineSupport = true;
                    break;
                case 55:
                    if (softwareRevision >= 14)
                        onlineSupport = true;
                    break;
                case 54:
                    if (softwareRevision >= 22)
                        onlineSupport = true;
                    break;
                case 0x46:
                    onlineSupport = true;
                    break;
                case 0x48:
                    onlineSupport = true;
                    break;
                case 0x49:
                    onlineSupport = true;
                    break;
                case 0x47:
                    onlineSupport = true;
                    break;
                case 0x4B:
                    onlineSupport = true;
                    break;
                case 0x4A:
                    onlineSupport = true;
                    break;
                case 0x4E:
                    onlineSupport = true;
                    break;
                case 76:
                    onlineSupport = true;
                    break;
                case 0x4F:
                    onlineSupport = true;
                    break;
            }

            // For "Is8XX" devices the table result is final and may also set the flag back to
            // false; the attached-core check is skipped.
            if (_device.IsFeatureSetMatch("Is8XX"))
            {
                IsOnlineSupported = onlineSupport;
                return;
            }

            // look for cp module 50 or 77
            int cpType = 0;
            int cpRevision = 0;
            StatusCode status = StatusCode.Good;
            // If the core diagnostics read fails, the flag is left unchanged.
            if (this.GetCPDiagnostics(out cpType, out cpRevision).Code != StatusCode.Good.Code)
                return;

            // The table result and the core must both allow it: a core of type 50 above revision
            // 35, or type 77 at any revision. For example, a core of type 50 at revision 35 does
            // not raise the flag. When this test fails, the flag is not cleared.
            if ((((cpType == 50) && (cpRevision > 35))|| (cpType == 77)) && (onlineSupport == true) )
            {
                isOnlineSupported = true;
                return;
            }

        }

        /// <summary>
        /// Outputs the attached core's type code and a revision. Both start at zero and stay zero
        /// when an item is missing, the read fails or parsing fails. Returns the read status.
        /// </summary>
        private StatusCode GetCPDiagnostics(out int cpType, out int cpRevision)
        {
            StatusCode status = StatusCode.Good;
            ItemCollection items = new ItemCollection();
            ProLink.Core.Item item;
            cpType = 0;
            cpRevision = 0;

            item = new Item { Name = "DeviceTypeCodeForAttachedCore" };
            items.Add(item);

            int temType = this._device.Identity.DeviceTypeCode;

            if (temType == 50 || temType == 51 || temType == 52 || temType == 22 || temType == 57 || temType == 53 || temType == 54 || temType == 55 || temType == 58 || temType == 80 || temType == 40)
            {
                // For these device types the revision comes from the device's own identity, and
                // only the core type item is read.
                cpRevision = this._device.Identity.SoftwareRevision;
            }
            else
            {
                item = new Item { Name = "Model700SoftwareRevision" };
                items.Add(item);
            }

            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diagInfos = null;

            status = this._device.Read(
                    new OperationContext(),
                    items,
                    out results,
                    out diagInfos);


            if (status.Code == StatusCode.Good.Code)
            {

                if (results.Contains("DeviceTypeCodeForAttachedCore"))
                {
                    // A failed TryParse sets cpType to 0, which matches neither 50 nor 77 in
                    // SetOnlineSupported.
                    int.TryParse(Convert.ToString(results["DeviceTypeCodeForAttachedCore"].Value), out cpType);
                }
                if (results.Contains("Model700SoftwareRevision"))
                {
                    // This item is requested only for device types outside the list above, so the
                    // check finds nothing for listed types.
                    int.TryParse(Convert.ToString(results["Model700SoftwareRevision"].Value), out cpRevision);
                }
            }

            return status;
        }
        #endregion
    }
}
