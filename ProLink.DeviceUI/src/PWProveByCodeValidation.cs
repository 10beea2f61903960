/*
 * Validates the proving settings by returning true only when the widget's ProveByCode item holds a
 * non-null value, and false otherwise.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class PWProveByCodeValidation : OperationBase, IOperation, IDisposable
    {
        public PWProveByCodeValidation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Validates widget data item values
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            if (_DeviceWidget.GetItem("ProveByCode").Value == null)
                return false;
            return true;
        }
    }
}
