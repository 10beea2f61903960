/*
 * Manages the set-target screen. After subscription, the target item is enabled only while
 * EnableDiscreteBatchLockoutTarget is false, provided the DiscreteBatchCurrentTarget result
 * carries a value. On every device value change the handler clears Device.IsBatchFlowPercent and
 * rewrites the flow-source unit item with only the part of its text before the first "/".
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;



namespace ProLink.DeviceUI
{
    class Task4SetTargetScreenMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor
       
        public Task4SetTargetScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The cast requires the result collection to be a Collection<ItemValueResult>; results
            // with a null value are skipped.
            foreach (ItemValueResult data in (System.Collections.ObjectModel.Collection<ItemValueResult>)eventArgs.ItemValueResultCollection)
            {
                if (data.Value != null)
                {
                    var itemInfo = this.Device.NDDADeviceConfiguration.GetDataItemTag(data.Name);

                    if (data.Name == "DiscreteBatchCurrentTarget")
                    {
                        var enableLockout = _DeviceWidget.GetItem("EnableDiscreteBatchLockoutTarget");
                        var targetVariable = _DeviceWidget.GetItem("DiscreteBatchCurrentTarget");
                        if (enableLockout != null && targetVariable != null)
                        {
                            // A lockout value of true disables target editing; a null lockout
                            // value converts to false, which leaves the target enabled.
                            targetVariable.Enabled = !Convert.ToBoolean(enableLockout.Value);
                        }
                    }


                }
            }
            
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Cleared on every device change, before the unit text is trimmed.
            _DeviceWidget.Device.IsBatchFlowPercent = false;
            SetTargetUnit();
        }


        /// <summary>
        /// Example: unit text "kg/min" splits into "kg" and "min", so the item becomes "kg". With
        /// "/min", the empty leading entry is removed and the item becomes "min".
        /// </summary>
        private void SetTargetUnit()
        {
            var isbatchPercent = _DeviceWidget.GetItem("DiscreteBatchFlowSourceUnit");
            if (isbatchPercent != null && !string.IsNullOrWhiteSpace(isbatchPercent.Text))
            {
                string[] separator = new string[] { "/" };
                var units = isbatchPercent.Text.Split(separator, StringSplitOptions.RemoveEmptyEntries);
                if (!string.IsNullOrWhiteSpace(units[0]))
                {
                    isbatchPercent.SetValue(units[0]);
                }
            }
        }

        
        #endregion Constructor
    
    }
}
