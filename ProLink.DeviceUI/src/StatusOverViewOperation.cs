/*
 * Operation whose Execute reads and writes nothing on the device and always returns true, so a
 * caller that treats false as failure never sees this class fail.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Opeartion used to launch the StatusOverView.
    /// </summary>
    public class StatusOverViewOperation : OperationBase
    {
        #region Constructor
        public StatusOverViewOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        #endregion
        #region Operation Implements
        public override bool Execute()
        {
            return true;
        }

        #endregion

    }
}
