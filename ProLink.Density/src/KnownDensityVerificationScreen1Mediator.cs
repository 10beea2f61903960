/*
 * Splits the device's combined Elevation_Knw_Density code into the separate elevation and unit
 * items shown on the screen, each time items are read. It then clears hot items. Because
 * KnowDensityVerificationOperation writes only hot items, the loaded pair counts as unedited until
 * the user changes it.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using Microsoft.Win32;

namespace ProLink.Density
{
    internal class KnownDensityVerificationScreen1Mediator : WidgetMediatorBase
    {
        #region Constructor

        public KnownDensityVerificationScreen1Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
               
        #endregion

        #region Override Method
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base read handling runs first, so DeviceValue holds the value just read when the
            // split uses it.
            base.AfterReadItems(source, eventArgs);
            SetElevationKnownDensityValue();
        }
               
        private void SetElevationKnownDensityValue()
        {
            // The switch compares the value's text, so a code of 3 matches case "3" and sets
            // elevation 3 with unit 0.
            var item =_DeviceWidget.GetItem("Elevation_Knw_Density");

            // Codes 0 to 6 keep their value with unit 0. Codes 7, 8 and 9 map to values 0, 1 and 2
            // with unit 1; for example, code 8 gives value 1, unit 1.
            switch (item.DeviceValue.ToString())
            {
                case "0":
                case "1":
                case "2":
                case "3":
                case "4":
                case "5":
                case "6":
                    _DeviceWidget.SetValue("Elevation_KnownDensity", item.DeviceValue);
                    _DeviceWidget.SetValue("Elevation_KnownDensityUnit", 0);
                    break;
                // Any code outside 0 to 9 matches no case and leaves both items unchanged, though
                // hot items are still cleared.
                case "7":
                    _DeviceWidget.SetValue("Elevation_KnownDensity", 0);
                    _DeviceWidget.SetValue("Elevation_KnownDensityUnit", 1);
                    break;
                case "8":
                    _DeviceWidget.SetValue("Elevation_KnownDensity", 1);
                    _DeviceWidget.SetValue("Elevation_KnownDensityUnit", 1);
                    break;
                case "9":
                    _DeviceWidget.SetValue("Elevation_KnownDensity", 2);
                    _DeviceWidget.SetValue("Elevation_KnownDensityUnit", 1);
                    break;
            }
            // This runs on every read, so an unsaved edit to either item loses its hot mark after
            // a read.
            _DeviceWidget.ClearAllHotItems();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }
        #endregion
        
    }
}
