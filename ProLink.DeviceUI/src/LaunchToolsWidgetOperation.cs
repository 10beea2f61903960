using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Operation that switches the measurement confidence widget to the tools screen.
    /// </summary>
    public class LaunchToolsWidgetOperation : OperationBase
    {
        #region Constructor
        /// <summary>
        /// Initializes a new instance of the <see cref="LaunchToolsWidgetOperation"/> class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device data configuration.</param>
        public LaunchToolsWidgetOperation(IDeviceWidget DeviceDataConfiguration) : base(DeviceDataConfiguration) { }
        #endregion
        #region Public Methods
        /// <summary>
        /// Executes this instance.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {
            // Nothing happens if the widget is missing or of another type, and the method still
            // returns true.
            IDeviceWidget widget = Device.Context.GetWidget("MeasurementConfidenceWidget");
            if (widget != null)
            {
                Gen5MeasurementConfidence widgetControl = widget.Widget as Gen5MeasurementConfidence;
                if (widgetControl != null)
                {
                    widgetControl.WidgetBind("MCTools");
                }
            }

            return true;
        }

        #endregion

    }
}
