/*
 * Enables the recalculation value items from two widget flags. Gas reference density follows
 * EnableGasMeter, and pressure coefficient and reference pressure follow
 * EnablePressureCompForDensityCalculations. The same rule runs after every read and every user
 * change, so toggling either flag in the widget takes effect at once. After reads, it also
 * collapses the status indicator of seven text controls.
 */
namespace ProLink.DeviceUI 
{
    using ProLink.Core.Client;
    using ProLink.Core;
    using System;
    using ProLink.Controls;
    using ProLink.Core.UI;
    using System.Windows;

    public class RecalculationValuesWidgetMediator : WidgetMediatorBase 
    {
        public RecalculationValuesWidgetMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {

            base.AfterSubscribe(sender, eventArgs);
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            bool gasMeter = false;
            bool pressureCompensation = false;

            // Flags come from widget items, not the device, so a user's pending edit of a flag
            // counts. Both items must exist, because their Value is read without a null check on
            // the item. A null Value converts to false and disables the dependent items.
            DataItem pressCompItem = _DeviceWidget.GetItem("EnablePressureCompForDensityCalculations");
            DataItem gasMeterItem = _DeviceWidget.GetItem("EnableGasMeter");

             gasMeter = Convert.ToBoolean(gasMeterItem.Value);
             pressureCompensation = Convert.ToBoolean(pressCompItem.Value);

            _DeviceWidget.EnableOrDisableItems(gasMeter, "RecalculationGasReferenceDensity");

            _DeviceWidget.EnableOrDisableItems(pressureCompensation,
                "RecalculationPressureCoeffForOilDensity",
                "RecalculationReferencePressure");

                SetVisibilityStatus();
        }

        /// <summary>
        /// Controls that are missing or are not TextControl are skipped. This method only collapses
        /// the status indicators and never restores them.
        /// </summary>
        public void SetVisibilityStatus()
        {
            string[] controlNames = 
            {
                "RecalculationWaterDensityAtRefConditions",
                "RecalculationOilDensityAtRefConditions",
                "RecalculationPressureCoeffForOilDensity",
                "RecalculationReferencePressure",
                "RecalculationGasReferenceDensity",
                "RecalculationShrinkageFactorForWater",
                "RecalculationShrinkageFactorForOil"
            };
            foreach (var controlName in controlNames)
            {
                TextControl textControl = _DeviceWidget.GetControl(controlName) as TextControl;

                if (textControl != null)
                {
                    textControl.SetStatusVisibility(Visibility.Collapsed);
                }
            }
        }

        /// <summary>
        /// Reapplies the same enable rule as after reads, so a user toggling a flag updates the
        /// dependent items at once. It does not touch status visibility.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
  
            bool gasMeter = false;
            bool pressureCompensation = false;

            DataItem pressCompItem = _DeviceWidget.GetItem("EnablePressureCompForDensityCalculations");
            DataItem gasMeterItem = _DeviceWidget.GetItem("EnableGasMeter");

            gasMeter = Convert.ToBoolean(gasMeterItem.Value);
            pressureCompensation = Convert.ToBoolean(pressCompItem.Value);

            _DeviceWidget.EnableOrDisableItems(gasMeter, "RecalculationGasReferenceDensity");

            _DeviceWidget.EnableOrDisableItems(pressureCompensation,
                "RecalculationPressureCoeffForOilDensity",
                "RecalculationReferencePressure");
        }
    }
}
