/*
 * Shows a Yes/No warning when the widget's hot items include the primary or secondary mA output
 * lower point, and then returns true only on Yes; in every other case Execute returns true.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;
using System;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class ShowWarningMessageOperation : OperationBase
    {
        public ShowWarningMessageOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override Boolean Execute()
        {
            var itemvalues = _DeviceWidget.GetHotItems();
            var screenitemvalues = _DeviceWidget.GetHotItemsBySource("Screen");
            // The Screen-sourced list matters only for this early return; the warning check below
            // looks at the general list alone.
            if (itemvalues.Count == 0 && screenitemvalues.Count == 0)
                return true;

            if (itemvalues.Contains("PrimarymAOLowerPoint") || itemvalues.Contains("SecondarymAOLowerPoint"))
            {
                var messageBoxResult = ProlinkMessageBox.Show(ResourceProvider.GetString("LRVWarningMessage"),
                    ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.YesNo, MessageBoxImage.Warning);
                if (messageBoxResult == MessageBoxResults.Yes)
                    return true;
                else
                    return false;
            }
            else
                return true;
        }

    }
}
