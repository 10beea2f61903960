/*
 * Shows or hides the external pressure and temperature input items according to the device's
 * milliamp input source. Visibility is recomputed after every read and whenever the device reports
 * a new source value.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Infrastructure;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Milliamp input mediator.
    /// </summary>
    public class ReadMilliAmpInputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Construction.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public ReadMilliAmpInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// AfterReadItems
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            HideOrShowControls();
        }

        /// <summary>
        /// Device Value Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Device changes to any other item leave visibility as it is; only the source item
            // drives it.
            if (eventArgs.Item.Name == Device_ItemName.MilliampInputSource)
            {
                HideOrShowControls();
            }
        }

        /// <summary>
        /// PressureAI shows only the pressure input, and TemperatureAI shows only the temperature
        /// input. NotUsed, DensityAI and any unlisted code hide both. A missing item or null value
        /// leaves visibility unchanged.
        /// </summary>
        private void HideOrShowControls()
        {
            DataItem milliampInputItem = _DeviceWidget.GetItem(Device_ItemName.MilliampInputSource);

            if (milliampInputItem?.Value == null)
                return;

            // The value is converted to short so it can match the enum members cast to short in
            // each case label.
            switch (Convert.ToInt16(milliampInputItem.Value))
            {
                // NotUsed and DensityAI hide both inputs in one ShowOrHideItems call with false.
                // The default branch reaches the same state through two HideItem calls.
                case (short)MilliAMPInput.NotUsed:
                    _DeviceWidget.ShowOrHideItems(false, Device_ItemName.External_PressureInput, Device_ItemName.ExternalTemperatureInput);
                    break;
                case (short)MilliAMPInput.PressureAI:
                    _DeviceWidget.ShowItem(Device_ItemName.External_PressureInput);
                    _DeviceWidget.HideItem(Device_ItemName.ExternalTemperatureInput);
                    break;
                case (short)MilliAMPInput.TemperatureAI:
                    _DeviceWidget.HideItem(Device_ItemName.External_PressureInput);
                    _DeviceWidget.ShowItem(Device_ItemName.ExternalTemperatureInput);
                    break;
                case (short)MilliAMPInput.DensityAI:
                    _DeviceWidget.ShowOrHideItems(false, Device_ItemName.External_PressureInput, Device_ItemName.ExternalTemperatureInput);
                    break;
                default:
                    _DeviceWidget.HideItem(Device_ItemName.External_PressureInput);
                    _DeviceWidget.HideItem(Device_ItemName.ExternalTemperatureInput);
                    break;
            }
        }
    }
}
