/*
 * Gates the inherited hot item write on DeathByStupidity. When that check fails and
 * APIChapterATables is hot from the Screen, it and API2540CTLTableType are set back to their
 * device values and their hot marks cleared before returning false.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class PMConfigurationWriteOperation : WriteHotItemsOperation
    {
        public PMConfigurationWriteOperation(IDeviceWidget deviceDataConfiguration) :
            base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ItemValueCollection hotitems = _DeviceWidget.GetHotItems();
            ItemValueCollection screenHotitems = _DeviceWidget.GetHotItemsBySource("Screen");

            if (hotitems.Count != 0)
            {
                // A failed check returns false whether or not the tables were reverted. A passed
                // check only clears Screen hot items.
                if (!DeathByStupidity())
                {
                    if (hotitems.Contains("APIChapterATables") && screenHotitems.Contains("APIChapterATables"))
                    {
                        DataItem apiChapterLinearization = _DeviceWidget.GetItem("APIChapterATables");
                        _DeviceWidget.SetValue("APIChapterATables", apiChapterLinearization.DeviceValue);
                        DataItem api2540CTLTableType = _DeviceWidget.GetItem("API2540CTLTableType");
                        _DeviceWidget.SetValue("API2540CTLTableType", api2540CTLTableType.DeviceValue);
                        _DeviceWidget.ClearHotItemsBySource("Screen");
                        _DeviceWidget.ClearHotItem("API2540CTLTableType");
                    }
                    return false;
                }
                else
                {
                    _DeviceWidget.ClearHotItemsBySource("Screen");
                }
            }

            // The inherited result is not used, so this path always returns true, including when
            // nothing was hot.
            base.Execute();
            return true;
        }
    }
}
