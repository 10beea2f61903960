/*
 * Keeps the density offset and density unit fields of a device widget from being edited together:
 * whichever item is hot disables the other. The same two checks run after every item read, for
 * both fields, and on each user change, only for the field that changed. This way the lock state
 * follows both rereads and edits.
 */
using System.Windows.Controls;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
namespace ProLink.Density
{
    /// <summary>
    /// Locks the density unit while an offset edit is pending, and locks the offset while a unit
    /// edit is pending, so the two are never written together.
    /// </summary>
    public class DensityConfigurationMediator : WidgetMediatorBase
    {

        public DensityConfigurationMediator(string name, IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// This repeats the lock after a read, so a pending edit that survives the reread keeps the
        /// other field locked.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // If the widget has no offset item, the null check sends control to the else branch,
            // so the unit field is enabled.
            DataItem densityOffsetItem = _DeviceWidget.GetItem("DEN_DensityOffset");
            if (densityOffsetItem != null && densityOffsetItem.IsHot)
            {
                _DeviceWidget.DisableItem("DensityUnitCode");
            }
            else
            {
                _DeviceWidget.EnableItem("DensityUnitCode");
            }
            // This check is independent of the offset check above. If both items are hot, the
            // first disables the unit field and this one disables the offset, leaving both locked.
            DataItem densityUnitCodeItem = _DeviceWidget.GetItem("DensityUnitCode");
            if (densityUnitCodeItem != null && densityUnitCodeItem.IsHot)
            {
                _DeviceWidget.EnableOrDisableItems(false, "DEN_DensityOffset");
            }
            else
            {
                _DeviceWidget.EnableOrDisableItems(true, "DEN_DensityOffset");
            }
            
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }
        
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Base handling runs first; the lock is then set from the item's hot flag as it stands
            // after that.
            base.UserValueChanged(sender, eventArgs);

            // Only the field the user just changed is rechecked. A change to any other item leaves
            // both locks as they were.
            if (eventArgs.Item.Name == "DEN_DensityOffset")
            {
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.DisableItem("DensityUnitCode");
                }
                else
                {
                    _DeviceWidget.EnableItem("DensityUnitCode");
                }
            }
            if(eventArgs.Item.Name == "DensityUnitCode")
            {
                if (eventArgs.Item.IsHot)
                {
                    _DeviceWidget.EnableOrDisableItems(false, "DEN_DensityOffset");
                }
                else
                {
                    _DeviceWidget.EnableOrDisableItems(true, "DEN_DensityOffset");
                }
            }
        }
    }
}
