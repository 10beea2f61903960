/*
 * Shows whether primary AOC training is active: it subscribes to one device item and, after each
 * subscription update, writes True or False into the status control bound to the same name.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    public class AOCCalibrationMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public AOCCalibrationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration,widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("9_PrimaryAOCTraining")));
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // A missing item or a null value is shown as False; any non-null value goes through
            // Convert.ToBoolean.
            bool statusValue = false;
            if (eventArgs.ItemValueResultCollection.Contains("9_PrimaryAOCTraining") && (eventArgs.ItemValueResultCollection["9_PrimaryAOCTraining"].Value != null))
            {
                statusValue = Convert.ToBoolean(eventArgs.ItemValueResultCollection["9_PrimaryAOCTraining"].Value);
            }


            // Nothing is shown if the widget has no status control with this name.
            IProLinkStatusControl statusControl = _DeviceWidget.GetControl("9_PrimaryAOCTraining") as IProLinkStatusControl;
            if (statusControl != null)
            {
                if (statusValue)
                {
                    statusControl.SetStatus("True");
                }
                else
                {
                    statusControl.SetStatus("False");
                }
            }

        }

    }
} // end namespace
