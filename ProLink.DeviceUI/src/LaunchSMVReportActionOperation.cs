using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that opens the meter verification report launcher use case.
    /// </summary>
    public class LaunchSMVReportActionOperation : OperationBase
    {     
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchSMVReportActionOperation"/> class.
        /// </summary>
        public LaunchSMVReportActionOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }
        #endregion  


        #region Public Methods
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Always returns true; the launch result is not checked.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MVReportLauncher");

            return true;
        }
       
        #endregion
    }
}
