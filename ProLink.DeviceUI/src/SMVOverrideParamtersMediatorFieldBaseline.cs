/*
 * Widget mediator whose constructor, subscription setup and user-value handling all pass straight
 * through to WidgetMediatorBase, so it behaves exactly like the base class.
 */
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.UI;
using ProLink.Core.Configuration;


namespace ProLink.DeviceUI
{
    public class SMVOverrideParamtersMediatorFieldBaseline : WidgetMediatorBase
    {

        public SMVOverrideParamtersMediatorFieldBaseline(string name,
                                                 IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #region IWidgetMediator Members
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        /// <summary>
        /// Passes user edits to the base unchanged; as with the override above, any extra handling
        /// would go after the base call.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }
        #endregion

    }
}
