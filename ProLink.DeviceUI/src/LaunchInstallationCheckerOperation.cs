/*
 * Opens the installation verification wizard inside the measurement confidence widget by binding
 * that widget to the wizard screen. Execute does nothing when that widget is not registered, and
 * it returns true in every case.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class LaunchInstallationCheckerOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchInstallationCheckerOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device data configuration.</param>
        public LaunchInstallationCheckerOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }
        #endregion
        #region Public Methods
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            IDeviceWidget widget = Device.Context.GetWidget("MeasurementConfidenceWidget");
            if (widget != null)
            {
                // The as-cast yields null for any other widget type, so the bind is skipped
                // instead of throwing.
                Gen5MeasurementConfidence widgetControl = widget.Widget as Gen5MeasurementConfidence;
                if (widgetControl != null)
                {
                    widgetControl.WidgetBind("InstallationVerifyWizardScreen");
                }
            }

            return true;
        }

        #endregion

    }
}
