/*
 * Keeps the LD optimization widget consistent with the device. The correction-limit items follow
 * the EnableDisableLDOptimization flag, and the optimization type is forced to GasStandardDensity
 * whenever optimization is on and the type reads 0. NonIdealFluidsandHydrogen is enabled with a
 * sensor-specific enumeration only for Coriolis, Elite75, FastEliteII, ESensor and ENSensor
 * sensors. The sensor type is read into the shared SensorType field after reads, when that item is
 * added, and when the sensor type string changes. User edits to the flag stage the type as a hot
 * value, while device-side changes write the type straight to the device.
 */
using System;

using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class LDOptimizationMediator : WidgetMediatorBase
    {
        #region C O N S T R U C T O R S
        /// <summary>
        /// Last sensor type read from the device. AfterReadItems and SetNonIdealEnumeration both
        /// overwrite it before testing it.
        /// </summary>
        private ushort SensorType;

        public LDOptimizationMediator
        (
            string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition
        )
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region I W I D G E T   M E D I A T O R

        public override void DataItemAdded(object sender, DataItemEventArgs eventArgs)
        {
            base.DataItemAdded(sender, eventArgs);
            // The enumeration is attached as soon as the item exists in the widget, before any
            // read has run.
            if (eventArgs.Item.Name == "NonIdealFluidsandHydrogen")
            {
                SetNonIdealEnumeration();
            }  
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnabledDisableControls();
            SensorType = Device.ReadValue<ushort>("SensorType");
            // Same five-sensor test as SetNonIdealEnumeration, but here only the item's enabled
            // state changes. The enumeration and the device value are left alone.
            if (SensorType == (int)ISensorType.Coriolis || SensorType == (int)ISensorType.Elite75 || SensorType == (int)ISensorType.FastEliteII || SensorType == (int)ISensorType.ESensor || SensorType == (int)ISensorType.ENSensor)
            {
                _DeviceWidget.EnableItem("NonIdealFluidsandHydrogen");
            }
            else
            {
                _DeviceWidget.DisableItem("NonIdealFluidsandHydrogen");
            }
          
        }
        internal void EnabledDisableControls()
        {
            DataItem item = this._DeviceWidget.GetItem("EnableDisableLDOptimization");
            // A missing flag item counts as off, so the three limit items are then disabled.
            if (item != null && Convert.ToBoolean(item.Value))
            {
                _DeviceWidget.EnableItems(new[] { "UpperCorrectionLimit", "LowerCorrectionLimit", "LowCorrectionCutoff" });
            }
            else
            {
                _DeviceWidget.DisableItems(new[] { "UpperCorrectionLimit", "LowerCorrectionLimit", "LowCorrectionCutoff" });
            }
        }

        internal void SetLDOptimizationType()
        {
            DataItem item = this._DeviceWidget.GetItem("EnableDisableLDOptimization");
            EnumDataItem item1 = this._DeviceWidget.GetItem("LDOptimizationType") as EnumDataItem;
            if (item != null && item1 != null)
            {
                // Writes to the device only when the flag is on and the type's current value text
                // is "0". Any other type is kept.
                if (Convert.ToBoolean(item.Value) && item1.Value.ToString() == "0")
                {
                    Device.Write("LDOptimizationType", (int)ILDOptimizationType.GasStandardDensity);
                }

            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "EnableDisableLDOptimization")
            {
                // Turning the flag on as a hot (not yet sent) edit stages GasStandardDensity as
                // the type and marks it hot too, so both go to the device together.
                if (eventArgs.Item.IsHot)
                {
                    if (Convert.ToBoolean(eventArgs.Item.Value))
                    {
                        _DeviceWidget.SetValue("LDOptimizationType", (int)ILDOptimizationType.GasStandardDensity);
                        _DeviceWidget.SetHotItem("LDOptimizationType");
                        return;
                    }
                }
                else if (this._DeviceWidget.GetItem("LDOptimizationType").IsHot)
                {
                    _DeviceWidget.SetValue("LDOptimizationType", _DeviceWidget.GetItem("LDOptimizationType").DeviceValue);
                    _DeviceWidget.ClearHotItem("LDOptimizationType");
                }
            }
        }
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Runs for every device value change, not only the flag's, so a type reading 0 is
            // corrected whichever item changed.
            SetLDOptimizationType();

            if (eventArgs.Item.Name == "EnableDisableLDOptimization")
            {

                UpdateLDOptimizationTypeControl();
                EnabledDisableControls();
            }
            if (eventArgs.Item.Name == "SensorType_Str16")
            {
                SetNonIdealEnumeration();
            }
         
        }
        internal void UpdateLDOptimizationTypeControl()
        {
            DataItem item = this._DeviceWidget.GetItem("EnableDisableLDOptimization");
            // Tests the flag's device value, unlike SetLDOptimizationType, which tests the
            // displayed value.
            if (item != null && item.DeviceValue != null && Convert.ToBoolean(item.DeviceValue))
            {
                EnumDataItem item1 = this._DeviceWidget.GetItem("LDOptimizationType") as EnumDataItem;
                if (item1.Value != null && item1.Value.ToString() == "0")
                {
                    Device.Write("LDOptimizationType", (int)ILDOptimizationType.GasStandardDensity);
                    // After the write, the pending edit is dropped and only the type is re-read
                    // synchronously, so the widget shows the value just written.
                    _DeviceWidget.ClearHotItem("LDOptimizationType");
                    var itemsTorefresh = new ItemCollection();
                    itemsTorefresh.Add(new Item("LDOptimizationType"));
                    _DeviceWidget.GroupRefreshSync(itemsTorefresh);
                }
            }
        }
        private void SetNonIdealEnumeration()
        {
            SensorType = Device.ReadValue<ushort>("SensorType");
            DataItem item = _DeviceWidget.GetItem("NonIdealFluidsandHydrogen");
            if (item != null)
            {
                EnumDataItem enumItem = item as EnumDataItem;
                if (SensorType == (int)ISensorType.Coriolis || SensorType == (int)ISensorType.Elite75 || SensorType == (int)ISensorType.FastEliteII || SensorType == (int)ISensorType.ESensor || SensorType == (int)ISensorType.ENSensor)
                {
                    _DeviceWidget.EnableItem("NonIdealFluidsandHydrogen");
                    EnumerationDefinition _enumerationHost = Device.NDDADeviceConfiguration.GetEnumeration("NonIdealFluidsSensorEnumeration");
                    enumItem.AttachEnumeration(_enumerationHost);
                }
                else
                {
                    _DeviceWidget.DisableItem("NonIdealFluidsandHydrogen");
                    // For other sensors the device setting itself is written to Disable, not just
                    // greyed out, and the plain enumeration replaces the sensor one.
                    Device.Write("NonIdealFluidsandHydrogen",(int)IEnabledisableselection.Disable);
                    EnumerationDefinition _enumerationHost = Device.NDDADeviceConfiguration.GetEnumeration("NonIdealFluidsEnumeration");
                    enumItem.AttachEnumeration(_enumerationHost);
                }
            }
        }
    }
    #endregion
}
