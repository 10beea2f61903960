using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Linq;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Subscribes only the flow source, so DiscreteBatchState is present only if another source
    /// supplies it.
    /// </summary>
    public class RunFillerMediator : WidgetMediatorBase
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="RunFillerMediator"/> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public RunFillerMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        #endregion

        #region Public Methods

        public override void InitializeSubscription()
        {
			// Subscribe the widget's items to the item provider
			_DeviceWidget.SubscribeItem(new Core.Item(new ItemIdentifier("DiscreteBatchFlowSource")));
		}

		/// <summary>
		/// Afters the subscribe.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="eventArgs">The <see cref="SubscriptionEvent"/> instance containing the event data.</param>
		public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableControls(eventArgs.ItemValueResultCollection);
        }

        
        /// <summary>
        /// Reads the batch state but does not apply it to any control.
        /// </summary>
        private void EnableControls(ItemValueResultCollection itemValueResultCollection)
        {
            int batchState = -1;

            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains(ItemIdentifierNames.DiscreteBatchState))
                {
                    batchState = Convert.ToInt32(itemValueResultCollection[ItemIdentifierNames.DiscreteBatchState].Value);
                }
            }
        }
		#endregion
	}
}
