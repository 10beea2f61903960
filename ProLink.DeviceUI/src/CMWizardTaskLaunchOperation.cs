namespace ProLink.DeviceUI
{
    using System;
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    /// <summary>
    /// Task launch operation
    /// for the CM Wizard
    /// </summary>
    internal class CMWizardTaskLaunchOperation : SequenceOperationBase
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Initializes a new instance of the <see cref="CMWizardTaskLaunchOperation"/> class.
        /// </summary>
        /// <param name="deviceDataConfiguration">The device data configuration.</param>
        public CMWizardTaskLaunchOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }
        /// <summary>
        /// Launches the Wizard use case
        /// </summary>
        /// <returns>
        /// True on success, otherwise False
        /// </returns>
        public override bool Execute()
        {
            // Any exception is logged and reported as a false result, not rethrown.
            bool isSuccess = false;
            try
            {
                string cmWizardSequence = string.Empty;
                // The use case is launched only when the sequence name is null or empty, and then
                // the operation reports success.
                if (string.IsNullOrEmpty(cmWizardSequence))
                {
                    LaunchUseCase(cmWizardSequence, Device.DeviceID);
                    isSuccess = true;
                }
            }
            catch (Exception expression)
            {
                log.Error("Exception Captured", expression);
            }
            return isSuccess;
        }
    }
}
