using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that opens the meter verification launcher use case.
    /// </summary>
    public class LaunchSMVTestOperation : OperationBase
    {  
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchSMVTestOperation"/> class.
        /// </summary>
        public LaunchSMVTestOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }
       
       
        #endregion  


        #region Public Methods
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            // Always returns true; the launch result is not checked.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("MeterVerificationLauncher");

            return true;
        }
       
        #endregion


    }
}
