/*
 * Runs a configured sequence of child operations, and performs print or PDF actions.
 * PerformAllOperationsOnSuccess walks its definition's children in order and skips those whose
 * IncludeIf feature set does not match the device. It resolves each remaining child by name from
 * the container, runs it, and stops at the first one that returns false. PrintOperation picks an
 * action from its definition's value and, for the two step values, first sets a report parameter.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using Unity;
using NLog;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Perform All operations groups inside operation definition
    /// </summary>
    public class PerformAllOperationsOnSuccess : OperationGroupBase
    {
        /// <summary>
        /// Device property
        /// </summary>
        public ClientNDDADevice Device { get; set; }
        /// <summary>
        /// Resource provider for operation
        /// </summary>
        public IResourceProvider ResourceProvider { get; set; }

        /// <summary>
        /// PerformAllOperationOnSuccess operation for operation group execution
        /// </summary>
        /// <param name="operationDefinition"></param>
        /// <param name="deviceDataConfiguration"></param>
        public PerformAllOperationsOnSuccess(OperationDefinition operationDefinition, IDeviceWidget deviceDataConfiguration)
: base(operationDefinition, deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Execute all operation groups
        /// </summary>
        /// <returns></returns>
        public bool Execute()
        {
            // Starting at true makes an empty child list return success, and so does a list where
            // every child is skipped or resolves to null.
            bool result = true;
            foreach (ExecuteOperationDefinition item in _operationDefinition.Children)
            {
                // An empty IncludeIf means the child always applies, so Device is only touched
                // when a child has a non-empty IncludeIf.
                if (string.IsNullOrEmpty(item.IncludeIf) || Device.IsFeatureSetMatch(item.IncludeIf))
                {
                    // Children are looked up by registration name, and a null result skips the
                    // child without changing result.
                    IOperation operation = Container.Resolve <IOperation>(item.Name);
                    if (operation != null)
                    {
                        // result holds the outcome of the last child that ran; the break on false
                        // keeps later children from running and makes false the return value.
                        result = operation.Execute();
                        if (!result)
                            break;
                    }
                }
            }

            return result;
        }
    }

    internal class PrintOperation : OperationBase
    {
        public PrintOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // A value that matches no case does nothing, and the method still reports success.
            switch (OperationDefinition.Value)
            {
                case "Printstep2":
                    // asParam is a static field, so this value stays for later prints until it is
                    // set again; the plain Print case leaves whatever was set last.
                    DeviceReportBase.asParam = "As Found";
                    _DeviceWidget.Print();
                    break;
                case "Printstep4":
                    DeviceReportBase.asParam = "As Left";
                    _DeviceWidget.Print();
                    break;
                case "Print":
                    _DeviceWidget.Print();
                    break;
                case "SaveAsPDF":
                    _DeviceWidget.SaveToPDF();
                    break;
            }
            // True is returned in every case, so print and save outcomes are not reported to the
            // caller.
            return true;
        }
    }
}
