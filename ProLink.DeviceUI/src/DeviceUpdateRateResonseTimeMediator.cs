/*
 * Adjusts the response-time options of a device widget after its items are read. The whole
 * ResponseTimeGroup is hidden unless the device is an enhanced core and not HART. Otherwise,
 * individual options are disabled according to the Model700 software revision. EnableControl
 * touches a control only when the widget can find it, so options that are not found are skipped.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class DeviceUpdateRateResonseTimeMediator : WidgetMediatorBase
    {
        #region Construction

        public DeviceUpdateRateResonseTimeMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            string[] dataItems = {"Standard_Legacy", "HighSpeed_Legacy", "Normal", "LowFiltering", "HighFiltering", "service", "mode6"};                       

            if (!_DeviceWidget.Device.IsFeatureEnabled("IsEnhancedCoreConnected") || _DeviceWidget.Device.IsFeatureEnabled("IsHart"))
            {
                var controlName = _DeviceWidget.GetControl("ResponseTimeGroup");
                if (controlName != null)
                    controlName.Visible = false;
				
                return;
            }
            var optVersion = Device.ReadValue<ushort>("Model700SoftwareRevision");
            {
                // Revision 39 or lower disables all seven options. Revision 40 or higher disables
                // only the two legacy modes and mode6, and leaves Normal, LowFiltering,
                // HighFiltering and service as they are, since nothing here enables them.
                if(optVersion <= 39)
                {
                    foreach (var item in dataItems)
                    {
                        EnableControl(item, false);
                    }
                }
                else
                {
                    EnableControl("Standard_Legacy", false);
                    EnableControl("HighSpeed_Legacy", false);
                    EnableControl("mode6", false);
                }
				
            }
        }

        private void EnableControl(string itemName, bool enable)
        {
            var control = _DeviceWidget.GetControl(itemName);
            if (control != null) control.Enabled = enable;
        }
    }
}
