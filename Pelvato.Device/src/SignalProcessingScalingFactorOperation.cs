/*
 * Operation of the usual OperationBase shape whose Execute reads nothing, writes nothing and shows
 * nothing; it only returns true, so any caller checking the result sees success.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using System;
using System.Windows;
namespace Pelvato.Device
{
    public class SignalProcessingScalingFactorOperation : OperationBase, IOperation, IDisposable
    {
        public SignalProcessingScalingFactorOperation(IDeviceWidget deviceDataConfiguration)
          : base(deviceDataConfiguration)
        {
        }        
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns>
        ///   Always <c>true</c>.
        /// </returns>
        public override bool Execute()
        {            
            return true;
           
        }
    }
}
