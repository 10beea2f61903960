/*
 * Shows or hides the electrode coating controls on the process diagnostics screen according to
 * device features. When the electrode coating feature is licensed, the two coating level items and
 * the ResetMaxCoat button are enabled and shown; otherwise they are disabled and hidden. After a
 * read, the simulation feature then turns them back on and hides the LicensedKey label. Device
 * value changes apply the license rule again.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;
using System;
using ProLink.Core.Configuration;

namespace Pelvato.Device
{
    public class ProcessDiagonsticsScreenMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
   {
        
      public ProcessDiagonsticsScreenMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
           
        }

        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

       if (Device.IsFeatureEnabled("IsElectrodeCoatingLicensed"))
            {
                _DeviceWidget.EnableItems("elect_coat_level_1", "elect_coat_level_2");
                ProLinkButton button = _DeviceWidget.GetControl("ResetMaxCoat") as ProLinkButton;
                _DeviceWidget.ShowControl(button);
            }
            else
            {
                _DeviceWidget.DisableItems("elect_coat_level_1", "elect_coat_level_2");
                ProLinkButton button = _DeviceWidget.GetControl("ResetMaxCoat") as ProLinkButton;
                _DeviceWidget.HideControl(button);

            }

       // This runs after the license branch, so in simulation the coating items end up enabled and
       // the button shown whether or not the feature is licensed.
       if (Device.IsFeatureEnabled("IsSimulation"))
       {
           _DeviceWidget.EnableItems("elect_coat_level_1", "elect_coat_level_2");
           ProLinkButton button = _DeviceWidget.GetControl("ResetMaxCoat") as ProLinkButton;
           _DeviceWidget.ShowControl(button);

           ProLinkStaticTextBlock label = _DeviceWidget.GetControl("LicensedKey") as ProLinkStaticTextBlock;
           // The label is hidden only when the control is found on the screen.
           if (label != null)
           {
               label.Visible = false;
           } 
       }
        }
        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.DeviceValueChanged(sender, eventArgs);

            // Any device value change, whatever item it concerns, runs the license rule again;
            // only the license rule runs on this path.
            if (Device.IsFeatureEnabled("IsElectrodeCoatingLicensed"))
            {
                _DeviceWidget.EnableItems("elect_coat_level_1", "elect_coat_level_2");
                ProLinkButton button = _DeviceWidget.GetControl("ResetMaxCoat") as ProLinkButton;
                _DeviceWidget.ShowControl(button);
            }
            else
            {
                _DeviceWidget.DisableItems("elect_coat_level_1", "elect_coat_level_2");
                ProLinkButton button = _DeviceWidget.GetControl("ResetMaxCoat") as ProLinkButton;
                _DeviceWidget.HideControl(button);

            }
            
        }
    }
      

            
    }
