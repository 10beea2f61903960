/*
 * A widget mediator whose subscription setup runs the base setup, then writes 0 to the widget's
 * "AlertSeverityCode" value and clears all of its hot items.
 */
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using Microsoft.Practices.Composite;
using Microsoft.Practices.Composite.Events;
using NLog;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class AlertSeverityMediator : WidgetMediatorBase
    {
        public AlertSeverityMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
                
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The zero is written each time the subscription is initialized, always after the base
            // call returns.
            _DeviceWidget.SetValue("AlertSeverityCode", 0);
            _DeviceWidget.ClearAllHotItems();
        }
    }
}
