/*
 * Checks a pending batch target against the device maximum before hot items are written. Execute
 * scans the hot items for DiscreteBatchCurrentTarget and compares its integer value with
 * DiscreteBatchMaximumTarget. If the target is above the maximum and DeathByStupidity returns
 * true, it writes the hot items itself, shows the rejection message with the current time and
 * returns false. In every other case it falls through to the base Execute.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

using System.Windows;

namespace ProLink.DeviceUI
{
    class Task4PropertyGridWriteHotItems : PropertyGridWriteHotItemsOperation, IOperation, IDisposable
    {
        private IResourceProvider _stringProvider;
    
        public Task4PropertyGridWriteHotItems(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {

        }

        public override bool Execute()
        {

            // The resource provider is fetched anew on each Execute from the widget's context.
            _stringProvider = this._DeviceWidget.Context.ResourceProvider;
            var dataItems = this._DeviceWidget.GetHotItems();
            if (dataItems != null)
            {
                // The cast requires GetHotItems to return a Collection<ItemValue>; any other type
                // throws InvalidCastException.
                foreach (var data in (System.Collections.ObjectModel.Collection<ItemValue>)dataItems)
                {
                    if (data.Name == "DiscreteBatchCurrentTarget")
                    {
                        var maxTargetVariable = _DeviceWidget.GetItem("DiscreteBatchMaximumTarget");
                        // Example: current 120 and maximum 100 take the over-limit path, while
                        // current 100 with maximum 100 goes on to base.Execute.
                        var currentTarget = Convert.ToInt32(data.Value);
                        var maxTarget = Convert.ToInt32( maxTargetVariable.Value);
                        if (currentTarget > maxTarget)
                        {
                            // if Proceed with the risk not filled, no further action.
                            if (!DeathByStupidity())
                                return false;

                            // The write happens here, not in base.Execute, so the false returned
                            // below still follows a completed write.
                            this._DeviceWidget.WriteHotItems();
                            ProLink.MessageBox.ProlinkMessageBox.Show(_stringProvider.GetString("TransmitterRejectedValue") + "\n\n"
                                                        + _stringProvider.GetString("TargetLimitNote") + " \n" + " \n" + DateTime.Now, _stringProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Hand);
                            return false;
                        }
                    }
                }
            }

            return base.Execute();
        }
    }
}
