/*
 * Simulates which polling slot carries the temperature variable, expressed as a slot index. Read
 * fetches the polled-variable and polling-control codes from the shared SimulationDataSource. It
 * maps them to 0 or 1 for the two base slots, 2 or 3 for the DEN slots on CMFD devices, or -1 when
 * no slot holds temperature. Write first strips temperature from the slots through ClearSlots and
 * then writes it into the requested slot. Initialize must run before Write, because it creates the
 * ClearSlots helper and then applies the definition's simulation data.
 */
using NLog;
using ProLink.Core;
using System;
using System.Linq;

namespace ProLink.DA.Simulation
{
    public class TempPollingSimulator : DataSimulatorBase, IDataSimulator, IDisposable
    {
        /// <summary>
        /// Last slot index that Read computed; Read returns it unchanged when the device read fails
        /// or throws, so before any successful read it is 0.
        /// </summary>
        private int currentvalue = 0;
        /// <summary>
        /// The log instance dedicated to this class
        /// </summary>
        static readonly Logger log = LogManager.GetCurrentClassLogger();

        private ClearSlots _ClearTemperatureSlots;

        /// <summary>
        /// Initializes a new instance of the <see cref="TempPollingSimulator"/> class.
        /// </summary>
        public TempPollingSimulator()
        { }

        public void Initialize()
        {
            try
            {
                base.InitializeDataItem();

                // Created before the definition check, so Write has the helper after Initialize
                // even when no definition exists; a Write before Initialize throws inside its try
                // block and returns false.
                _ClearTemperatureSlots = new ClearSlots(_SimulationDataSource, (int)PolledVariableCodes.PVC_TEMPERATURE);

                if (_DataItemDefinition == null)
                {
                    return;
                }

                // Pushes the configured initial slot through Write, which clears the temperature
                // slots and then reassigns one.
                this.Write(Definition.SimulationData);
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
        }


        #region IDataSimulator Members

        public object Read()
        {
            try
            {
                // Indexes 0 and 1 are the variable codes and 2 and 3 are the control codes. The
                // DEN items are requested at 4 and 5 for CMFD devices only.
                ItemCollection items = new ItemCollection();
                items.Add(new Item("PolledVariableCode1"));
                items.Add(new Item("PolledVariableCode2"));
                items.Add(new Item("PollingControlCode1"));
                items.Add(new Item("PollingControlCode2"));
                if (_SimulationDataSource.Identity.DeviceTypeCode == (uint)DeviceTypeCodes.CMFD)
                {
                    items.Add(new Item("DEN_PolledVariable_Code3"));
                    items.Add(new Item("DEN_PolledVariable_Code4"));
                }

                ItemValueResultCollection newResultCollection = null;
                DiagnosticInfoCollection diagnosticInfoCollection;

                OperationContext context = new OperationContext();
                if (StatusCode.IsGood(_SimulationDataSource.Read(context, items, out newResultCollection, out diagnosticInfoCollection)))
                {
                    // Only a good read updates the cached index; a failed read leaves the previous
                    // index in place.
                    currentvalue = TemperatureAssignedtoAnySlot(newResultCollection);
                }

            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return currentvalue;
        }

        /// <summary>
        /// Checks the slots in a fixed priority and returns the first match. When both base slots
        /// hold temperature, the polling control codes decide: a nonzero control code 1 gives 0,
        /// otherwise a nonzero control code 2 gives 1. If both are 0, the method falls through to
        /// the single-slot checks, which return 0. A null control value converts to 0. Example:
        /// values [temp, temp, 0, 3] return 1.
        /// </summary>
        private int TemperatureAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[0].Value != null) &&
                newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[1].Value != null))
            {
                if ((Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE) &&
                    (Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE))
                {
                    if (Convert.ToInt16(newResultCollection[2].Value) != 0)
                    {
                        return 0;
                    }
                    if (Convert.ToInt16(newResultCollection[3].Value) != 0)
                    {
                        return 1;
                    }
                }
            }

            if (newResultCollection.Contains("PolledVariableCode1") && (newResultCollection[0].Value != null) &&
                Convert.ToInt32(newResultCollection[0].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                return 0;
            }
            if (newResultCollection.Contains("PolledVariableCode2") && (newResultCollection[1].Value != null) &&
                Convert.ToInt32(newResultCollection[1].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
            {
                return 1;
            }

            // Indexes 4 and 5 hold the DEN items, which are requested only for CMFD devices.
            if (_SimulationDataSource.Identity.DeviceTypeCode == (uint)DeviceTypeCodes.CMFD)
            {
                if (newResultCollection.Contains("DEN_PolledVariable_Code3") && (newResultCollection[4].Value != null) &&
                    Convert.ToInt32(newResultCollection[4].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                {
                    return 2;
                }
                if (newResultCollection.Contains("DEN_PolledVariable_Code4") && (newResultCollection[5].Value != null) &&
                    Convert.ToInt32(newResultCollection[5].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                {
                    return 3;
                }
            }

            // -1 means no slot holds temperature.
            return -1;
        }

        /// <summary>
        /// Clears first and then assigns temperature to the requested slot; any value outside 0 to
        /// 3 leaves temperature unassigned. The clear and write statuses are ignored, so the result
        /// is true unless something throws, in which case the error is logged and false is
        /// returned.
        /// </summary>
        public bool Write(object value)
        {
            try
            {
                DiagnosticInfo diagnosticInfo = new DiagnosticInfo();
                // Must come before the assignment below; reversing the order would clear the slot
                // just written.
                _ClearTemperatureSlots.ClearSourceSlots(new OperationContext(), diagnosticInfo);

                if (Convert.ToInt32(value) == 0)
                {
                    ItemResult result = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode1", (int)PolledVariableCodes.PVC_TEMPERATURE), out result, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 1)
                {
                    ItemResult result = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("PolledVariableCode2", (int)PolledVariableCodes.PVC_TEMPERATURE), out result, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 2)
                {
                    ItemResult result = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("DEN_PolledVariable_Code3", (int)PolledVariableCodes.PVC_TEMPERATURE), out result, out diagnosticInfo);
                }

                if (Convert.ToInt32(value) == 3)
                {
                    ItemResult result = null;
                    _SimulationDataSource.Write(new OperationContext(), new ItemValue("DEN_PolledVariable_Code4", (int)PolledVariableCodes.PVC_TEMPERATURE), out result, out diagnosticInfo);
                }


                return true;
            }
            catch (Exception ex)
            {
                log.Error(ex);
            }
            return false;
        }


        /// <summary>
        /// Device changes aren't tracked here; Read queries the data source on every call.
        /// </summary>
        public void OnDataChanged(string itemName, object value)
        {
        }

        public object GetValue()
        {
            return this.Read();
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the disposing path reaches the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {

                base.Dispose(disposing);
            }
        }
        #endregion
    }
}
