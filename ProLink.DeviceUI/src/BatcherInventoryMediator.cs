using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Linq;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// A Mediator class that handles RunBatcherInventory
	/// </summary>
	/// <seealso cref="WidgetMediatorBase" />
	public class BatcherInventoryMediator : WidgetMediatorBase
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BatcherInventoryMediator"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataConfiguration">The data configuration.</param>
		/// <param name="widgetDefinition">The widget definition.</param>
		public BatcherInventoryMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

		#endregion

		#region Public Methods

		/// <summary>
		/// Afters the subscribe.
		/// And when the flowsource unit changes in the device
		/// remove the unit from the string.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="SubscriptionEvent"/> instance containing the event data.</param>
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
		{
			base.AfterSubscribe(sender, eventArgs);
			// Runs again after subscribing, after a device change and after a read, because each
			// of these can put the full rate unit back.
			SetTargetUnit();
		}

		/// <summary>
		/// Devices the value changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			SetTargetUnit();
		}


        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetTargetUnit();
        }


		#endregion

		#region Private Methods

		/// <summary>
		/// Sets the target unit.
		/// </summary>
		private void SetTargetUnit()
		{
			DataItem dataItem1 = _DeviceWidget.GetItem(ItemIdentifierNames.DiscreteBatchFlowSourceUnit);
			if (dataItem1 != null && !string.IsNullOrWhiteSpace(dataItem1.Text))
			{
				// Keeps the part before the first slash. For example, "kg/min" becomes "kg". With
				// RemoveEmptyEntries, "/min" becomes "min".
				string[] itemToParse = dataItem1.Text.Split(new string[] { @"/" }, StringSplitOptions.RemoveEmptyEntries);
				if (!string.IsNullOrWhiteSpace(itemToParse[0]))
				{
					dataItem1.SetValue(itemToParse[0]);
				}
			}
		}

		#endregion
	}
}
