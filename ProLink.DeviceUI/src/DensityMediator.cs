using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Keeps the low density cutoff and the density unit mutually exclusive: while one has an
    /// unsaved edit, the other is locked.
    /// </summary>
    public class DensityMediator : WidgetMediatorBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="DensityMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public DensityMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        #endregion

        #region Public Methods

        /// <summary>
        /// Befores the items are read.
        /// Sets the header label when an Orion is connected.
        /// </summary>
        /// <param name="itemsToReadCollection">The items to read collection.</param>
        public override void BeforeReadItems(Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Only device type 43 with the Orion feature enabled gets the LineDensity header;
            // every other device keeps its default label.
            if (Device.Identity.DeviceTypeCode == 43 && Device.IsFeatureEnabled("IsOrionConnected"))
            {
                var _view = _DeviceWidget.Widget as Widget;
                if (_view != null)
                {
                    _view.SetHeaderLabel(@"LineDensity");
                }
            }
        }

        /// <summary>
        /// Afters the items are read.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Both checks run on every read, so a pending edit made before a refresh stays locked
            // against its partner.
            DataItem dataItem = _DeviceWidget.GetItem("LowDensityCutoff");
            if(dataItem != null && dataItem.IsHot) {
                _DeviceWidget.DisableItem(ItemIdentifierNames.DensityUnitCode);
            } else {
                _DeviceWidget.EnableItem(ItemIdentifierNames.DensityUnitCode);
            }

            // Runs after the cutoff check; when both items are hot, each one disables the other.
            DataItem dataItem1 = _DeviceWidget.GetItem(ItemIdentifierNames.DensityUnitCode);
            if (dataItem1 != null && dataItem1.IsHot) {
                _DeviceWidget.EnableOrDisableItems(false, "LowDensityCutoff");
            } else {
                _DeviceWidget.EnableOrDisableItems(true, "LowDensityCutoff");
            }

        }

        /// <summary>
        /// Mirrors AfterReadItems for edits made by the user, so the lock takes effect at once
        /// instead of waiting for the next read.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if(eventArgs.Item.Name == "LowDensityCutoff") {
                if(eventArgs.Item.IsHot) {
                    _DeviceWidget.DisableItem(ItemIdentifierNames.DensityUnitCode);
                } else {
                    _DeviceWidget.EnableItem(ItemIdentifierNames.DensityUnitCode);
                }
            }

            if (eventArgs.Item.Name == ItemIdentifierNames.DensityUnitCode) {
                if (eventArgs.Item.IsHot) {
                    _DeviceWidget.EnableOrDisableItems(false, "LowDensityCutoff");
                } else {
                    _DeviceWidget.EnableOrDisableItems(true, "LowDensityCutoff");
                }
            }
        }

        #endregion
    }
}
