using System;
using ProLink.Core;
using ProLink.Core.Client;

namespace Pelvato.Device
{
    public class DensityConfigurationScreenMediator_8600D : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
    {
        public DensityConfigurationScreenMediator_8600D(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            
            
        }
        
        /// <summary>
        /// Re-enables both density fields after each read, so a lock left from an edit is cleared.
        /// </summary>
        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.AfterReadItems(source, eventArgs);

          
            _DeviceWidget.EnableItems("FixedProcessDensityUnits", "FixedProcessDensity");   

        }

        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.UserValueChanged(sender, eventArgs);

            // Editing one density field disables its partner until IsHot clears.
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

            // Both blocks test the same IsHot value, so exactly one branch applies per event.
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
