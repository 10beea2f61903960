/*
 * Base for operations that launch sequences or use cases or end the screen view. It keeps the
 * widget passed to the constructor in DeviceDataConfiguration for derived classes, alongside the
 * reference handed to OperationBase.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class SequenceOperationBase : OperationBase
    {
        #region "Constructor"
        public SequenceOperationBase(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
            this.DeviceDataConfiguration = deviceDataConfiguration;
        }
        #endregion

        #region "Properties"
        /// <summary>
        /// Holds the same widget reference that was given to the base constructor.
        /// </summary>
        protected IDeviceWidget DeviceDataConfiguration { get; set; }

        #endregion

        #region "Methods"
        protected void LaunchSequence(string sequenceName)
        {
        }

        protected void LaunchUseCase(string useCaseName, string deviceId)
        {
        }


        protected void TerminateScreenView()
        {
        }

        #endregion
    }
}
