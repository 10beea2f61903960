using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    /// <summary>
    /// Locks the fixed density value and its units against each other while either one is being
    /// edited.
    /// </summary>
    public class DensityConfigurationScreenMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
   {
        public DensityConfigurationScreenMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
        }
        
        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.AfterReadItems(source, eventArgs);
            // Re-enables both fields after each read, so a lock cannot outlive a refresh.
            _DeviceWidget.EnableItems("FixedProcessDensityUnits", "FixedProcessDensity");   
        }

        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.IsHot)   // we're entering new value, disable other field
            {
                switch (eventArgs.Item.Name)
                {
                    case "FixedProcessDensity":
                        _DeviceWidget.DisableItem("FixedProcessDensityUnits");
                        break;

                    case "FixedProcessDensityUnits":
                        _DeviceWidget.DisableItem("FixedProcessDensity");
                        break;

                        
                }
                }

            // This is a separate check rather than an else. Both blocks test the same IsHot value,
            // so exactly one of them runs.
            if (!eventArgs.Item.IsHot)   // Done changing value, so enable other field
            {
                switch (eventArgs.Item.Name)
                {
                    case "FixedProcessDensityUnits":
                        _DeviceWidget.EnableItem("FixedProcessDensity");
                        break;

                     case "FixedProcessDensity":
                        _DeviceWidget.EnableItem("FixedProcessDensityUnits");
                        break;
                }
            }
        }

            }
}
