using ProLink.Core.Client;
using System;
using System.Threading.Tasks;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class HomeOperation.
    /// </summary>
    public class HomeOperation : OperationBase
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="HomeOperation" /> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public HomeOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        #endregion

        #region Implementation of IOperation

        /// <summary>
        /// Executes the asynchronous.
        /// </summary>
        /// <returns>true on success, false otherwise.</returns>
        public async Task<bool> ExecuteAsync()
        {
            // Always returns true once the launch has finished (LaunchUseCase runs synchronously); a failed launch surfaces only as
            // an exception.
            _DeviceWidget.Context.UseCaseController.LaunchUseCase("HomeWidgetScreen");
            return true;
        }
        #endregion
    }
}
