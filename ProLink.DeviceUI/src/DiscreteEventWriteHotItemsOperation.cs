/*
 * Writes a discrete-event screen's hot items, with extra handling when the device has the
 * "IsModbus" feature. In that case, ProcessComparatorXVarCodeEvent1 to 5 are each written on their
 * own first. A good write clears the item's hot flag; a bad one sets its status to NotBad. Each
 * attempted write adds 100 ms to a delay. Without the IsModbus feature, the base class does all
 * the work.
 */
using System;
using System.Linq;
using System.Text;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class DiscreteEventWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        public DiscreteEventWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration) :
            base(DeviceDataConfiguration)
        {
        }
        public override bool Execute()
        {
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                StatusCode _StatusCode = StatusCode.Good;
                ItemValueCollection collItems = _DeviceWidget.GetHotItems();
                ItemValueCollection collSoftItems = _DeviceWidget.GetHotItemsBySource("Screen");

                // Returns true only when both the hot items and the "Screen"-sourced hot items are
                // empty.
                if (collItems.Count == 0 && collSoftItems.Count == 0)
                {
                    return true;
                }

                if (!(DeathByStupidity()))
                {
                    return false;
                }

                // Example: if only events 1 and 3 are hot, the delay reaches 200 ms before the
                // bulk write.
                int iWriteDelay = 0;
                if (collItems.Contains("ProcessComparatorXVarCodeEvent1"))
                {
                    // Each event item goes straight to the device through Device.Write, ahead of
                    // the widget's bulk write.
                    _StatusCode = Device.Write("ProcessComparatorXVarCodeEvent1", collItems["ProcessComparatorXVarCodeEvent1"].Value);

                    if (StatusCode.IsGood(_StatusCode))
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent1")).IsHot = false;
                    }
                    else
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent1")).Status = IOStatus.NotBad;
                    }

                    iWriteDelay += 100;
                }

                if (collItems.Contains("ProcessComparatorXVarCodeEvent2"))
                {
                    _StatusCode = Device.Write("ProcessComparatorXVarCodeEvent2", collItems["ProcessComparatorXVarCodeEvent2"].Value);

                    if (StatusCode.IsGood(_StatusCode))
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent2")).IsHot = false;
                    }
                    else
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent2")).Status = IOStatus.NotBad;
                    }

                    iWriteDelay += 100;
                }
                if (collItems.Contains("ProcessComparatorXVarCodeEvent3"))
                {
                    _StatusCode = Device.Write("ProcessComparatorXVarCodeEvent3", collItems["ProcessComparatorXVarCodeEvent3"].Value);

                    if (StatusCode.IsGood(_StatusCode))
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent3")).IsHot = false;
                    }
                    else
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent3")).Status = IOStatus.NotBad;
                    }

                    iWriteDelay += 100;
                }
                if (collItems.Contains("ProcessComparatorXVarCodeEvent4"))
                {
                    _StatusCode = Device.Write("ProcessComparatorXVarCodeEvent4", collItems["ProcessComparatorXVarCodeEvent4"].Value);

                    if (StatusCode.IsGood(_StatusCode))
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent4")).IsHot = false;
                    }
                    else
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent4")).Status = IOStatus.NotBad;
                    }

                    iWriteDelay += 100;
                }
                if (collItems.Contains("ProcessComparatorXVarCodeEvent5"))
                {
                    _StatusCode = Device.Write("ProcessComparatorXVarCodeEvent5", collItems["ProcessComparatorXVarCodeEvent5"].Value);

                    if (StatusCode.IsGood(_StatusCode))
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent5")).IsHot = false;
                    }
                    else
                    {
                        ((DataItemBase)_DeviceWidget.GetItem("ProcessComparatorXVarCodeEvent5")).Status = IOStatus.NotBad;
                    }

                    iWriteDelay += 100;
                }

                // _StatusCode holds only the last event write attempted. If event 1 fails but
                // event 2 succeeds, the code still goes on to the bulk write. With no event items,
                // it stays Good.
                if (StatusCode.IsGood(_StatusCode))
                {
                    // Blocks the calling thread for the total delay, 100 ms for each event item
                    // attempted, before the remaining hot items are written in one call.
                    System.Threading.Thread.Sleep(iWriteDelay);

                    if (!(StatusCode.IsGood(_DeviceWidget.WriteHotItems())))
                    {
                        ProlinkMessageBox.Show
                            (
                                 _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                                 + "\n\n"
                                 + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                                 + " \n "
                                 + DateTime.Now.ToString(),
                                 _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                 MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Hand
                            );

                        return false;
                    }

                    _DeviceWidget.RefreshAsync();
                    return true;
                }

                // Reached only when the last event write attempted was bad; the bulk write is then
                // skipped.
                ProlinkMessageBox.Show
                (
                    _DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue")
                    + "\n\n"
                    + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage())
                    + " \n "
                    + DateTime.Now.ToString(),
                    _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                    MessageBoxButtons.Ok, System.Windows.MessageBoxImage.Hand
                );
                return false;
            }
            else { return base.Execute(); }
        }
    }
}
