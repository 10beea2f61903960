/*
 * Cleans up zero-check verification when its widget closes and triggers a dynamic update when the
 * device reports that verification has started.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class Gen5ZeroCheckVerificationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public Gen5ZeroCheckVerificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration,widgetDefinition)
        {
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();

            // If the widget's status item says verification is running, the device-wide status
            // flag is cleared; the widget's own item is reset to false either way.
            bool zcvActive = Convert.ToBoolean(_DeviceWidget.GetItem("ZeroCheckVerificationStatus").Value);

            if (zcvActive)
            {
                Device.ZeroVerificationSettings.ZeroVerificationStatus = false;              
            }

            _DeviceWidget.SetValue("ZeroCheckVerificationStatus", false);
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only a non-null device value of exactly 1 runs the update operation; other values
            // and other items are ignored.
            if (eventArgs.Item.Name == "StartZeroVerification" && eventArgs.Item.DeviceValue != null && Convert.ToInt16(eventArgs.Item.DeviceValue) == 1)
            {
                _DeviceWidget.ExecuteOperation("ZeroCheckDynamicUpdation");
            }
        }
    }
} // end namespace
