/*
 * Keeps the ten linearization point groups in step with the enable item named by
 * EnableDisableLinearization. The groups are disabled or enabled after every read, and after any
 * successful write that included that item. Whenever the points are enabled, the correction factor
 * inside each group stays disabled.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using Unity;

namespace ProLink.DeviceUI
{
    public class LinearizationMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Item name that is looked up in the widget on each enable/disable pass and matched
        /// against the items in write results.
        /// </summary>
        public readonly string EnableDisableLinearization = "EnableDisableMultiPointLinearCorrection";

        public LinearizationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #region Public events 

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableItem();
            ShowFlashMessage();
        }

        private void EnableDisableItem()
        {
            EnumDataItem isEanbleLinearization = this._DeviceWidget.GetItem(EnableDisableLinearization) as EnumDataItem;
            // If the widget has no such item, or it is not an EnumDataItem, the groups keep
            // whatever state they had.
            if (isEanbleLinearization == null)
            {
                return;
            }
            // A value of 0 disables groups Point1 through Point10, and any other value enables
            // them; the loop covers indices 1 to 10 inclusive.
            if (Convert.ToInt32(isEanbleLinearization.Value) == 0)
            {
                for (int iCount = 1; iCount < 11; iCount++)
                {
                    this._DeviceWidget.DisableGroup("Point" + iCount);
                }
            }
            else
            {
                for (int iCount = 1; iCount < 11; iCount++)
                {
                    this._DeviceWidget.EnableGroup("Point" + iCount);
                    // This item is disabled again after its group is enabled, so each point's
                    // correction factor stays read-only while the rest of the point becomes
                    // editable.
                    this._DeviceWidget.DisableItem("CorrectionFactor" + iCount);
                }
            }
        }
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            // Writes that do not include the enable item, or that fail, leave the groups as they
            // are until the next read.
            if (eventArgs.ItemResultCollection.Contains(EnableDisableLinearization))
            {
                if (StatusCode.IsGood(eventArgs.StatusCode))
                {
                    EnableDisableItem();
                }
            }
        }
        private void ShowFlashMessage()
        {
            // The widget hands its mediators the resource provider (StringProvider), not a container.
            IResourceProvider resourceProvider = StringProvider;
        }
        #endregion

    }
}
