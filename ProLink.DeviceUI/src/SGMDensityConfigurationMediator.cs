/*
 * Sets the widget header to specific gravity, molecular weight or relative density, chosen by the
 * device's SGMDeviceSelect value. In simulation or offline mode, a read first seeds
 * SGMDeviceSelect. It writes the code paired with the first enabled Orion feature flag, checked in
 * the order specific gravity, molecular weight, relative density. Device value changes re-read the
 * selection and set the header again.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using System;

namespace ProLink.DeviceUI
{
    public class SGMDensityConfigurationMediator : WidgetMediatorBase
    {

        #region Constructor

        public SGMDensityConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            Widget widget = this._DeviceWidget.Widget as Widget;
            // Outside simulation and offline modes nothing is written, and the selection already
            // stored on the device is used. If no Orion flag is enabled, nothing is written
            // either.
            if (Device.IsFeatureEnabled(ProlinkConstants.ISSIMULATION) || Device.IsFeatureEnabled(ProlinkConstants.ISOFFLINE))
            {
                if (_DeviceWidget.Context.Device.IsFeatureEnabled(ProlinkConstants.ISOrionSPECIFICGRAVITY))
                {
                    Device.Write("SGMDeviceSelect", 1);
                }
                else if (_DeviceWidget.Context.Device.IsFeatureEnabled(ProlinkConstants.ISOrionMOLECULARWEIGHT))
                {
                    Device.Write("SGMDeviceSelect", 4);
                }
                else if (_DeviceWidget.Context.Device.IsFeatureEnabled(ProlinkConstants.ISOrionRelativeDensity))
                {
                    Device.Write("SGMDeviceSelect", 2);
                }
            }

            // Read after any write above, so a seeded value is the one the header follows.
            int deviceValue = this.Device.ReadValue<int>("SGMDeviceSelect");
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_MolecularWeightOfAir");
            // Values that match none of the three selections leave the header label unchanged.
            switch (Convert.ToInt16(deviceValue))
            {
                case (int)SGMDeviceSelect.SpecificGravity:
                    widget.SetHeaderLabel(StringResources.SpecificGravity);
                    break;
                case (int)SGMDeviceSelect.MolecularWeight:
                    widget.SetHeaderLabel(StringResources.MolecularWeight);
                    break;
                case (int)SGMDeviceSelect.RelativeDensity:
                    widget.SetHeaderLabel(StringResources.RelativeDensity);
                    break;
                default:
                    break;
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Runs for every device value change, not only SGMDeviceSelect, and repeats the header
            // mapping used before a read.
            base.DeviceValueChanged(sender, eventArgs);
            int deviceValue = this.Device.ReadValue<int>("SGMDeviceSelect");
            DataItem dataItem = this._DeviceWidget.GetItem("DEN_MolecularWeightOfAir");
            Widget widget = this._DeviceWidget.Widget as Widget;
            switch (Convert.ToInt16(deviceValue))
            {
                case (int)SGMDeviceSelect.SpecificGravity:
                    widget.SetHeaderLabel(StringResources.SpecificGravity);
                    break;
                case (int)SGMDeviceSelect.MolecularWeight:
                    widget.SetHeaderLabel(StringResources.MolecularWeight);
                    break;
                case (int)SGMDeviceSelect.RelativeDensity:
                    widget.SetHeaderLabel(StringResources.RelativeDensity);
                    break;
                default:
                    break;
            }
        }
    }
}
