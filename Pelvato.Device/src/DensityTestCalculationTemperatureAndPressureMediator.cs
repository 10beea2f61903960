/*
 * Manages the temperature and pressure inputs of the density test calculation widget. It hides two
 * controls when the subscription starts and fills empty test temperature and pressure fields with
 * fixed defaults before each read. It also shows or hides the temperature and pressure layouts to
 * match the device's ActualCompensationMode. The four test value and unit items are kept linked:
 * editing any of them marks all four hot and paints the unit backgrounds yellow, while a unit that
 * is no longer hot is repainted white. MakeControlHot is the shared step that paints a unit
 * background and, for white, clears the value item's hot state.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Controls;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class DensityTestCalculationTemperatureAndPressureMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Constructor

        public DensityTestCalculationTemperatureAndPressureMediator(string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        #endregion

        #region Methods

        #region Overriden Methods

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // These two controls are hidden once per subscription, and nothing in this class shows
            // them again.
            this._DeviceWidget.GetControl("ProcessDensityCalculationUnit").Visible = false;
            _DeviceWidget.GetControl("DensTest").Visible = false;
        }

        // Set default values on the widget.
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Runs before every read, but it only fills items whose value is null, so values the
            // user has entered survive later reads.
            SetValueToControl();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.IsHot)
            {
                // A hot edit to any one of the four items makes all four hot, so the temperature
                // and pressure values and units are always handled as one group.
                if (eventArgs.Item.Name == "TestTemperatureUnit_Screen" || eventArgs.Item.Name == "TestPressureUnit_Screen" || eventArgs.Item.Name == "TestCalTemperatureValue_Screen" ||
                    eventArgs.Item.Name == "TestCalPressureValue_Screen")
                {
                    this._DeviceWidget.SetHotItem("TestCalTemperatureValue_Screen");
                    this._DeviceWidget.SetHotItem("TestCalPressureValue_Screen");
                    this._DeviceWidget.SetHotItem("TestTemperatureUnit_Screen");
                    this._DeviceWidget.SetHotItem("TestPressureUnit_Screen");

                    MakeControlHot("TestCalTemperatureValue_Screen", "TestTemperatureUnit_Screen", "#FFFF00");
                    MakeControlHot("TestCalPressureValue_Screen", "TestPressureUnit_Screen", "#FFFF00");
                }
            }
            else
            {
                // When the item is not hot, only the two unit items are handled; a non-hot change
                // to a value item does nothing here.
                switch (eventArgs.Item.Name)
                {
                    case "TestTemperatureUnit_Screen":
                        MakeControlHot("TestCalTemperatureValue_Screen", "TestTemperatureUnit_Screen", "#FFFFFF");
                        break;

                    case "TestPressureUnit_Screen":
                        MakeControlHot("TestCalPressureValue_Screen", "TestPressureUnit_Screen", "#FFFFFF");
                        break;
                }
            };
        }
        /// <summary>
        /// textCntrlName names the value text control and eventArgs names a unit item, so the
        /// unit's display text is painted on the value control's unit area.
        /// </summary>
        private void MakeControlHot(string textCntrlName, string eventArgs, string backgroundColor)
        {
            DataItem item = null;
            ProLink.Core.Client.EnumDataItem dataItem = null;
            // Any name other than the temperature unit maps to the pressure unit. For example,
            // passing "TestCalPressureValue_Screen" would select TestPressureUnit_Screen.
            if (eventArgs == "TestTemperatureUnit_Screen")
            {
                eventArgs = "TestTemperatureUnit_Screen";
            }
            else
            {
                eventArgs = "TestPressureUnit_Screen";
            }
            item = this._DeviceWidget.GetItem(eventArgs);
            if (item != null)
            {
                dataItem = item as ProLink.Core.Client.EnumDataItem;
                var textControl = this._DeviceWidget.GetControl(textCntrlName) as TextControl;
                // A hot unit is painted using its current enum value's text, and a non-hot unit
                // using its plain Text. Either way the unit item must be an EnumDataItem, or
                // nothing is painted.
                if (item.IsHot)
                {
                    if (textControl != null && dataItem != null && textControl.DataItem != null &&
                        dataItem.CurrentEnumDataValue != null && dataItem.CurrentEnumDataValue.Text != null)
                    {
                        textControl.SetUnitBackGround(dataItem.CurrentEnumDataValue.Text, backgroundColor);
                    }
                }
                else
                {
                    if (textControl != null && dataItem != null && dataItem.Text != null)
                    {
                        textControl.SetUnitBackGround(dataItem.Text, backgroundColor);
                    }
                }
            }

            // Only the white (#FFFFFF) call resets the value item to not hot with Good status; the
            // yellow call leaves its state as it is.
            if (backgroundColor == "#FFFFFF")
            {
                var item1 = this._DeviceWidget.GetItem(textCntrlName);
                if (item1 != null)
                {
                    item1.IsHot = false;
                    item1.Status = IOStatus.Good;
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Value 1 shows only the temperature layout, 2 shows only the pressure layout, and 3
            // shows both. Any other value, including 0, leaves both layouts as they are and skips
            // SetValueToControl.
            int actualCompensation = this.Device.ReadValue<int>("ActualCompensationMode");
            var pressuerWidget = this._DeviceWidget.GetControl("PressureUnitLayout") as ProLinkStackLayout;
            var temperatureWidget = this._DeviceWidget.GetControl("TemperatureUnitLayout") as ProLinkStackLayout;
            switch (actualCompensation)
            {
                case 1:
                    SetValueToControl();
                    this._DeviceWidget.ShowControl(temperatureWidget);
                    this._DeviceWidget.HideControl(pressuerWidget);
                    break;
                case 2:
                    this._DeviceWidget.ShowControl(pressuerWidget);
                    this._DeviceWidget.HideControl(temperatureWidget);
                    SetValueToControl();
                    break;
                case 3:
                    SetValueToControl();
                    this._DeviceWidget.ShowControl(pressuerWidget);
                    this._DeviceWidget.ShowControl(temperatureWidget);
                    break;
            }
        }
        #endregion
        #region User Defined Function

        //to set default value
        public void SetValueToControl()
        {
            //Fill Temperature only if it has External Temperature Source type compensation
            if (this.Device.IsFeatureEnabled("IsWithTemperatureCompensation") == true || this.Device.IsFeatureEnabled("IsWithPressureAndTemperatureCompensation") == true)
            {
                // A null value means the field has never been filled. Calling GetItem first
                // requires the item to exist in the widget.
                if (this._DeviceWidget.GetItem("TestCalTemperatureValue_Screen").Value == null)
                {
                    // A default value of 0.0 and unit enum 32 are set, then painted white so the
                    // defaults are not left hot.
                    this._DeviceWidget.SetValue("TestCalTemperatureValue_Screen", 0.0);
                    this._DeviceWidget.SetValue("TestTemperatureUnit_Screen", 32);
                    MakeControlHot("TestCalTemperatureValue_Screen", "TestTemperatureUnit_Screen", "#FFFFFF");
                }
            }

            //Fill Pressure only if it has External Pressure Source type compensation
            if (this.Device.IsFeatureEnabled("IsWithPressureCompensation") == true || this.Device.IsFeatureEnabled("IsWithPressureAndTemperatureCompensation") == true)
            {
                if (this._DeviceWidget.GetItem("TestCalPressureValue_Screen").Value == null)
                {
                    // A default value of 8 and unit enum 6 are set, then cleared of hot state in
                    // the same way as the temperature defaults.
                    this._DeviceWidget.SetValue("TestCalPressureValue_Screen", 8);
                    this._DeviceWidget.SetValue("TestPressureUnit_Screen", 6);
                    MakeControlHot("TestCalPressureValue_Screen", "TestPressureUnit_Screen", "#FFFFFF");
                }
            }
        }
        #endregion
        #endregion

    }
}
