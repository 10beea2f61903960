using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// Links value items to their unit items in both directions, by way of the Unit element in the
	/// item definition.
	/// </summary>
	public class RelationMediator : WidgetMediatorBase
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RelationMediator"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataConfiguration">The data configuration.</param>
		/// <param name="widgetDefinition">The widget definition.</param>
		public RelationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

		#endregion

		#region Public Methods

		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);

            foreach (ItemValueResult item in eventArgs.ItemValueResultCollection)
            {
                // GetItem is dereferenced without a null check, so every name in the read result
                // must exist on the widget.
                DataItemDefinition dataItemDefinition = _DeviceWidget.GetItem(item.Name).Definition;
                if (dataItemDefinition.TypeOf == TypesOf.DataItem)
                {
                    // After a read, the related items are enabled again; only a user edit disables
                    // them.
                    EnableDisableAllUnitDataItem(dataItemDefinition, true);
                }
                else if (dataItemDefinition.TypeOf == TypesOf.EnumUnitDataItem)
                {
                    EnableDisableAllDataItem(dataItemDefinition, true);
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            DataItemDefinition dataItemDefinitions = eventArgs.Item.Definition;
            if(dataItemDefinitions.TypeOf == TypesOf.DataItem)
            {
                // An edited value locks its unit item, and an edited unit locks every value that
                // uses it, until the next read enables them again.
                EnableDisableAllUnitDataItem(dataItemDefinitions, false);
            } 
            else if(dataItemDefinitions.TypeOf == TypesOf.EnumUnitDataItem)
            {
                EnableDisableAllDataItem(dataItemDefinitions, false);
            }
        }

        /// <summary>
        /// Walks forward from a value item to the unit item named in its Unit element, but only
        /// when that unit is in the widget's read collection.
        /// </summary>
        private void EnableDisableAllUnitDataItem(DataItemDefinition dataItemDefinition, bool enable )
        {
            
            if (!dataItemDefinition.ContainsElement(ElementDefinitionTypes.Unit))
            {
                return;
            }

            // Get the unit for the property if we know one
            var element = dataItemDefinition.GetElement(ElementDefinitionTypes.Unit) as ElementDefinition;

            if (element == null)
            {
                return;
            }
            
            // Look through the items that are being subscribed to to see if any are 
            // active that show which unit is being shown
            foreach (var item in _DeviceWidget.GetItemsToReadCollection())
            {
                // If that item's own value is being asked for
                if (item.Name == element.Value)
                {
                    DataItem dataItem = _DeviceWidget.GetItem(item.Name);
                    EnableDisableItem(dataItem, enable);
                }
            }
        }

        /// <summary>
        /// Walks backward from a unit item to every subscribed item whose Unit element names it.
        /// </summary>
        private void EnableDisableAllDataItem(DataItemDefinition dataItemDefinition, bool enable)
        {
            // Look through the items that are being subscribed to to see if any are 
            // active that show which unit is being shown
            foreach (var item in _DeviceWidget.GetItemsToReadCollection())
            {
                // GetItem is dereferenced without a null check here as well, and the Unit cast
                // assumes an ElementDefinition.
                DataItem dataItem = _DeviceWidget.GetItem(item.Name);
                // If that dataItem contains the Unit element and is that matches this eventArgs.Item name
                if (dataItem.Definition.ContainsElement(ElementDefinitionTypes.Unit) &&
                    (dataItem.Definition.GetElement(ElementDefinitionTypes.Unit) as ElementDefinition).Value == dataItemDefinition.Name)
                {
                    EnableDisableItem(dataItem, enable);
                }
            }
        }

        /// <summary>
        /// Enables or Disables the supplied <see cref="DataItem"/>.
        /// </summary>
        /// <param name="bindableItem">The bindable item.</param>
        /// <param name="enable">if set to <c>true</c> [enable].</param>
        private void EnableDisableItem(DataItem bindableItem, bool enable)
        {
            if (bindableItem != null)
            {
                bindableItem.Enabled = enable;
            }
        }

        #endregion
    }
}
