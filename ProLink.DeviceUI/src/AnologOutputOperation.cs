/*
 * Hands execution straight to the base property-grid write of hot items; its Execute override adds
 * no checks or side effects of its own.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class AnologOutputOperation : PropertyGridWriteHotItemsOperation, IOperation
    {
        public AnologOutputOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            return base.Execute();
        }
    }
}
