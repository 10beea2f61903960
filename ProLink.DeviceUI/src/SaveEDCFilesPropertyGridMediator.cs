/*
 * Shows the current EDC file write status when the widget subscribes, then subscribes to
 * EDCFilesWriteStatus for later updates. The status string is read only if the device defines that
 * data item, and it is mapped to a status name on the IProLinkStatusControl of the same name.
 */
using System;
using System.Windows.Controls;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// PropertyGridMediator to save the EDC files.
    /// </summary>
    internal class SaveEDCFilesPropertyGridMediator : WidgetMediatorBase
    {
        public SaveEDCFilesPropertyGridMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            var edcstatus = _DeviceWidget.GetControl("EDCFilesWriteStatus") as IProLinkStatusControl;
            // Devices without an EDCFilesWriteStatus definition skip the read and leave the
            // control unset, but they still get the subscription below.
            if (Device.GetDataItemDefinition("EDCFilesWriteStatus") != null)
            {
                var result = Device.ReadValue<string>("EDCFilesWriteStatus");

                if (edcstatus != null)
                {
                    if (result == "0")
                    {
                        edcstatus.SetStatus("Progress");
                    }
                    else if (result == "1")
                    {
                        edcstatus.SetStatus("Fail");
                    }
                    else if (result == "2")
                    {
                        edcstatus.SetStatus("Success");
                    }
                    else
                    {
                        // Any other string, including null, shows Aborted; for example "3" ends up
                        // here.
                        edcstatus.SetStatus("Aborted");
                    }
                }
            }
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EDCFilesWriteStatus")));
        }
    }
}
