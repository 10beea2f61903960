/*
 * Resets the inventory of one discrete batch preset on the device. Execute maps the definition's
 * Value, ResetPreset1 through ResetPreset6, to the matching ResetDiscreteBatchPresetNInventory
 * item and writes 1 to it. A failed write is logged and returns false.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
    public class BatcherInventoryOperation : OperationBase, IOperation
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        public BatcherInventoryOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {}

        public override bool Execute()
        {
            var operHelp = ((ElementDefinition)OperationDefinition).Value;
            var operationVariable = string.Empty;

            // Example: ResetPreset3 selects ResetDiscreteBatchPreset3Inventory, while any other
            // value leaves operationVariable empty.
            switch (operHelp)
            {
                case "ResetPreset1":
                    operationVariable = "ResetDiscreteBatchPreset1Inventory";
                    break;
                case "ResetPreset2":
                    operationVariable = "ResetDiscreteBatchPreset2Inventory";
                    break;
                case "ResetPreset3":
                    operationVariable = "ResetDiscreteBatchPreset3Inventory";
                    break;
                case "ResetPreset4":
                    operationVariable = "ResetDiscreteBatchPreset4Inventory";
                    break;
                case "ResetPreset5":
                    operationVariable = "ResetDiscreteBatchPreset5Inventory";
                    break;
                case "ResetPreset6":
                    operationVariable = "ResetDiscreteBatchPreset6Inventory";
                    break;
            }

            // An unmatched value skips the write, and the method reports success.
            if (!string.IsNullOrEmpty(operationVariable))
            {
                var status = Device.Write(operationVariable, 1);
                if (!StatusCode.IsGood(status))
                {
                    log.Error("Fail to perform - " + operHelp);
                    return false;
                }
            }
            return true;
        }
    }
}
