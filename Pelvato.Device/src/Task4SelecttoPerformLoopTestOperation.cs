using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// This Operation Set the selection of radiotbutton and value of Task of radiobutton selected in Task4
    /// </summary>
    internal class Task4SelecttoPerformLoopTestOperation : OperationBase
    {
        /// <summary>
        /// Constructor of the  Task4SelecttoPerformLoopTestOperation
        /// </summary>
        public Task4SelecttoPerformLoopTestOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration)
        {
        }
        /// <summary>
        /// Execute Method,this will execute the Operation
        /// </summary>
        /// <returns>True</returns>
        /// <returns>False</returns>
        public override bool Execute()
        {
            // The shared definition's value records the choice: "1" for analog, "2" for pulse. If
            // both are set, pulse is written last and wins.
            DataItemDefinition elementDefinition = Device.GetDataItemDefinition("IsAnalogOutputLoopSelected");
            string[] array = new string[2] { "AnalogLoopTest", "PulseOutputLoopTest" };
            foreach (string text in array)
            {
                DataItem item = _DeviceWidget.GetItem(text);
                // Convert.ToBoolean treats a null value as false, so an unset radio button is
                // skipped.
                if ((item != null && System.Convert.ToBoolean(item.Value)))
                {
                    switch (text)
                    {
                        case "AnalogLoopTest":
                           (elementDefinition as ElementDefinition).Value = "1";
                            break;
                        case "PulseOutputLoopTest":
                            (elementDefinition as ElementDefinition).Value = "2";
                            break;
                    }
                }
            }
            return true;
        }
    }
}
