/*
 * Sets the header of a density widget to specific gravity, relative density or molecular weight
 * according to the device's SGMDeviceSelect value. Before items are read, a simulated or offline
 * device first gets that value written from its enabled feature, so the header can be chosen
 * without a live reading. After that, every device value change re-reads the value and sets the
 * header again.
 */
using System;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.DeviceUI;
using System.Windows;
namespace ProLink.Density
{
    public class SGMDensityConfigurationMediator : WidgetMediatorBase
    {
        public SGMDensityConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :
            base(name, dataConfiguration, widgetDefinition) { }
        /// <summary>
        /// When several features are enabled, their order decides the code written: SpecificGravity
        /// writes 1, then MolecularWeight writes 4, then RelativeDensity writes 2. A live device
        /// keeps whatever value it reports.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            Widget widget = _DeviceWidget.Widget as Widget;
            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                if (_DeviceWidget.Context.Device.IsFeatureEnabled("IsOrionSpecificGravity"))
                {
                    Device.Write("SGMDeviceSelect", 1);
                }
                else if (_DeviceWidget.Context.Device.IsFeatureEnabled("IsOrionMolecularWeight"))
                {
                    Device.Write("SGMDeviceSelect", 4);
                }
                else if (_DeviceWidget.Context.Device.IsFeatureEnabled("IsOrionRelativeDensity"))
                {
                    Device.Write("SGMDeviceSelect", 2);
                }
            }
            int deviceType = Device.ReadValue<int>("SGMDeviceSelect");
            DataItem dataItemMolecularWeight = _DeviceWidget.GetItem("DEN_MolecularWeightOfAir");

            
                // Code 2 gives the RelativeDensity header, 4 gives MolecularWeight and 1 gives
                // SpecificGravity; any other code leaves the header unchanged.
                switch (Convert.ToInt16(deviceType))
                {
                    case 2:
                        {
                            widget.SetHeaderLabel("RelativeDensity");
                            break;
                        }
                    case 4:
                        {
                            widget.SetHeaderLabel("MolecularWeight");
                            break;
                        }
                    case 1:
                        {
                            widget.SetHeaderLabel("SpecificGravity");

                            break;
                        }
                }
            
           
        }

        /// <summary>
        /// Runs on every value change, whichever item changed, re-reading SGMDeviceSelect from the
        /// device and applying the same code-to-header mapping as BeforeReadItems.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            int deviceType = Device.ReadValue<int>("SGMDeviceSelect");
            DataItem dataItemMolecularWeight = _DeviceWidget.GetItem("DEN_MolecularWeightOfAir");
            
            Widget widget = _DeviceWidget.Widget as Widget;
            switch (Convert.ToInt16(deviceType))
            {
                case 2:
                    {
                        widget.SetHeaderLabel("RelativeDensity");
                        break;
                    }
                case 4:
                    {
                        widget.SetHeaderLabel("MolecularWeight");
                        break;
                    }
                case 1:
                    {
                        widget.SetHeaderLabel("SpecificGravity");

                        break;
                    }
            }
            

        }
    }
}
