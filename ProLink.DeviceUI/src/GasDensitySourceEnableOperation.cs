/*
 * Handles three enable flags: gas density polling, mass flow calculation from HART and corrected
 * volume from HART. For each flag whose item is hot and holds zero, it writes 251 into the
 * polled-variable code slot chosen by the matching polling-slot item. The three checks run in
 * order and independently, so two of them that select the same slot write it twice. Execute
 * returns true even after an exception.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class GasDensitySourceEnableOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public GasDensitySourceEnableOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            try
            {
                // GetItem can return null, and a missing flag item skips its whole block.
                var dataItem = _DeviceWidget.GetItem("EnableGasDensityPolling");
                if (null != dataItem)
                {
                    // Convert.ToInt16 turns a null value into 0, so a hot item with no value
                    // counts as zero. A non-numeric string throws FormatException, which ends all
                    // remaining checks.
                    if (dataItem.IsHot && (0 == Convert.ToInt16(dataItem.Value)))
                    {
                        var dataItems = _DeviceWidget.GetItem("PressurePollingSlot");
                        if (null != dataItems)
                        {
                            // The slot is compared as a string: "0" selects PolledVariableCode1
                            // and "1" selects PolledVariableCode2. Any other value, such as "2" or
                            // an empty string from a null value, writes nothing.
                            switch (Convert.ToString(dataItems.Value))
                            {
                                case "0":
                                    // The status returned by the write is not checked, here or in
                                    // the branches below.
                                    Device.Write("PolledVariableCode1", 251);
                                    break;
                                case "1":
                                    Device.Write("PolledVariableCode2", 251);
                                    break;
                            }
                        }
                    }
                }
                // Same pattern, with the mass flow flag paired with "MassFlowPollingSlot".
                var dataItem1 = _DeviceWidget.GetItem("EnableMassFlowCalcFrmHART");
                if (null != dataItem1)
                {
                    if (dataItem1.IsHot && (0 == Convert.ToInt16(dataItem1.Value)))
                    {
                        var dataItems = _DeviceWidget.GetItem("MassFlowPollingSlot");
                        if (null != dataItems)
                        {
                            switch (Convert.ToString(dataItems.Value))
                            {
                                case "0":
                                    Device.Write("PolledVariableCode1", 251);
                                    break;
                                case "1":
                                    Device.Write("PolledVariableCode2", 251);
                                    break;
                            }
                        }
                    }
                }
                // Same pattern, with the corrected volume flag paired with
                // "VolumeFlowPollingSlot".
                var dataItem2 = _DeviceWidget.GetItem("EnableCorrectedVolFrmHART");
                if (null != dataItem2)
                {
                    if (dataItem2.IsHot && (0 == Convert.ToInt16(dataItem2.Value)))
                    {
                        var dataItems = _DeviceWidget.GetItem("VolumeFlowPollingSlot");
                        if (null != dataItems)
                        {
                            switch (Convert.ToString(dataItems.Value))
                            {
                                case "0":
                                    Device.Write("PolledVariableCode1", 251);
                                    break;
                                case "1":
                                    Device.Write("PolledVariableCode2", 251);
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Slots written before the exception stay written, and the method still returns
                // true.
                log.Error("Exception Captured", exception);
            }
            return true;
        }
    }
}
