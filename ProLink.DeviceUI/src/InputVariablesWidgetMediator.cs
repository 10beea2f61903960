/*
 * Decides whether the input variables widget is shown once a subscription delivers values.
 * AfterSubscribe passes the subscription results to ShowHideWidget, but only while the data source
 * reports good communication. ShowHideWidget shows the widget if any delivered item maps to a
 * visible control, or if the device matches the named feature-set expression, and hides it
 * otherwise. A result set holding only dio_ctrl_1 hides the widget at once, before the other
 * checks run.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Handles the events for InputVariablesWidget.
    /// </summary>
    internal class InputVariablesWidgetMediator : WidgetMediatorBase
    {
        #region Constructor
        public InputVariablesWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region Widget Mediator Overrides
        /// <summary>
        /// Adds nothing beyond the base call; visibility is decided after subscription, not before
        /// reading.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
           
            base.BeforeReadItems(itemsToReadCollection);
        }

      
  
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            var dataManager = this.Device.DataSource;
            // When communication is not good, the widget's visibility is left as it was.
            if (dataManager.GetCommunicationStatus() == CommunicationStatusCode.Good)
            {
                ShowHideWidget(eventArgs);
                

            }
        }

        #endregion
        void ShowHideWidget(SubscriptionEvent eventArgs)
        {
            var flagEnable = false;
            var resultsBag = eventArgs.ItemValueResultCollection;
            // A lone dio_ctrl_1 result, for example a collection of count 1 containing it, hides
            // the widget even if its control is visible or the feature set matches.
            if (eventArgs.ItemValueResultCollection.Count == 1)
            {
                if (eventArgs.ItemValueResultCollection.Contains("dio_ctrl_1"))
                {
                    this._DeviceWidget.Widget.HideWidget();
                    return;
                }
            }
            if (resultsBag.Count > 0)
            {
                // One visible control among the results is enough to show the widget; results with
                // no matching control are ignored.
                foreach (ItemValueResult result in resultsBag)
                {
                    if (_DeviceWidget.GetControl(result.Name) != null)
                    {
                        var controlInstance = _DeviceWidget.GetControl(result.Name);
                        if (controlInstance.Visible)
                            flagEnable = true;
                    }
                }
            }
            
            // The feature-set check is a fallback, so an empty result set can still show the
            // widget.
            if (!flagEnable)
            {
                if (Device.IsFeatureSetMatch("IsDIMode251 Or IsDIOLicensed"))
                    flagEnable = true;
            }
                
            
            
            if (flagEnable)
                this._DeviceWidget.Widget.ShowWidget();

            else
                this._DeviceWidget.Widget.HideWidget();
        }
    }
}
