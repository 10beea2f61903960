/*
 * Shows the external pressure input, the external temperature input, or neither, to match the
 * device's milliamp input source, re-checking after each batch read and whenever the device
 * reports a change to MilliampInputSource.
 */
using System;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.UI;

namespace ProLink.Density
{
    public class ReadMilliAmpInputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// constructor
        /// </summary>
        public ReadMilliAmpInputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            HideOrShowControls();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Device changes to other items leave the visibility as it is.
            if (eventArgs.Item.Name == "MilliampInputSource")
                HideOrShowControls();
        }



        /// <summary>
        /// hide or show controls based on "Mill Amp Input Source" selection
        /// </summary>
        private void HideOrShowControls()
        {
            var millAmpSource = _DeviceWidget.GetItem("MilliampInputSource");

            // A missing item or a null value leaves both inputs as they were.
            if (millAmpSource != null && millAmpSource.Value != null)
            {
                // NoInput and NoPollingVariable hide both inputs; Pressure shows only the pressure
                // input and Temperature only the temperature input; any other source hides both.
                if(Convert.ToInt16(millAmpSource.Value) == (int)Ftb1300FieldValues.MilliAmpInput.NoInput 
                    || Convert.ToInt16(millAmpSource.Value) == (int)Ftb1300FieldValues.MilliAmpInput.NoPollingVariable)
                {
                    _DeviceWidget.ShowOrHideItems(false, new string[2] { "External_PressureInput", "ExternalTemperatureInput" });
                }
                else
                {
                    if (Convert.ToInt16(millAmpSource.Value) == (int)Ftb1300FieldValues.MilliAmpInput.Pressure)
                    {
                        _DeviceWidget.ShowItem("External_PressureInput");
                        _DeviceWidget.HideItem("ExternalTemperatureInput");
                    }
                    else if (Convert.ToInt16(millAmpSource.Value) == (int)Ftb1300FieldValues.MilliAmpInput.Temperature)
                    {
                        _DeviceWidget.HideItem("External_PressureInput");
                        _DeviceWidget.ShowItem("ExternalTemperatureInput");
                    }
                    else
                    {
                        _DeviceWidget.HideItem("External_PressureInput");
                        _DeviceWidget.HideItem("ExternalTemperatureInput");
                    }
                }
            }

        }
    }
}
