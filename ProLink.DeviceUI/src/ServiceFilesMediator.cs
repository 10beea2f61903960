/*
 * Drives a service log save widget. On load, five status controls are set to ReadyToTransfer. When
 * the user sets AssertLog, AuditLog or SecurityLog to true, the other two of those three controls
 * are disabled and the Save item is enabled. Initialization adds nothing beyond the base.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    public class ServiceFilesMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ServiceFilesMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnWidgetLoaded()
        {
            // Setting all status control to ReadyToTransfer state
            string[] statusControlNames = new string[] { "AssertLogFileStatusResult", "AuditLogFileStatusResult", "SMVFileStatusResult", "SecurityLogFileStatusResult", "AlarmLogFileStatusResult" };
            foreach (string statusItem in statusControlNames)
            {
                // Missing controls, and controls that do not implement IProLinkStatusControl, are
                // skipped.
                IProLinkStatusControl lControl = _DeviceWidget.GetControl(statusItem) as IProLinkStatusControl;
                if (lControl != null)
                {
                    lControl.SetStatus(StatusEnum.ReadyToTransfer.ToString());
                }
            }
        }

        /// <summary>
        /// Runs for every user edit in the widget and fetches the three controls each time.
        /// Convert.ToBoolean treats a null value as false. A false value, or any item outside the
        /// three cases, changes nothing here, so this method never re-enables a control it
        /// disabled.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            IProLinkControl control = _DeviceWidget.GetControl("AuditLog");
            IProLinkControl control2 = _DeviceWidget.GetControl("AssertLog");
            IProLinkControl control3 = _DeviceWidget.GetControl("SecurityLog");

            // Reading true value
            if (Convert.ToBoolean(eventArgs.Item.Value))
            {
                // Each case disables the other two logs, using control for AuditLog, control2 for
                // AssertLog and control3 for SecurityLog, which must match the lookups above.
                switch (eventArgs.Item.Name)
                {
                    case "AssertLog":
                        _DeviceWidget.DisableControl(control);
                        _DeviceWidget.DisableControl(control3);
                        _DeviceWidget.EnableItem("Save");
                        break;
                    case "AuditLog":
                        _DeviceWidget.DisableControl(control2);
                        _DeviceWidget.DisableControl(control3);
                        _DeviceWidget.EnableItem("Save");
                        break;
                    case "SecurityLog":
                        _DeviceWidget.DisableControl(control);
                        _DeviceWidget.DisableControl(control2);
                        _DeviceWidget.EnableItem("Save");
                        break;
                }
            }
        }

        public override void Initialize()
        {
            base.Initialize();
        }
    }
}
