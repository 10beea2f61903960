/*
 * Enables or disables the simulation input items according to whether DEN_EnableOrionSimulation
 * reads 1. The same sequence runs after every read and after subscribing. A base set of items is
 * toggled first, then extra sets when the device reports the OrionForks or IsOrionGasDensity
 * feature. All three helpers read the same item, so items shared between sets end in the same
 * state whatever the order.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using System;

    public class SimulationScreenMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public SimulationScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Running the toggling after a read keeps the enabled state in step with the freshly read
        /// switch value.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            this.EnableDisableItems();
            if (this.Device.IsFeatureEnabled("OrionForks"))
            {
                this.VisconicEnableDisableItems();
            }
            if (this.Device.IsFeatureEnabled("IsOrionGasDensity"))
            {
                this.GDMEnableDisableItems();
            }
        }

        /// <summary>
        /// Repeats the toggling once the subscription is set up, so the items match the switch
        /// right after subscribing as well as after reads.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            this.EnableDisableItems();
            if (this.Device.IsFeatureEnabled("OrionForks"))
            {
                this.VisconicEnableDisableItems();
            }
            if (this.Device.IsFeatureEnabled("IsOrionGasDensity"))
            {
                this.GDMEnableDisableItems();
            }
        }

        /// <summary>
        /// This override and the other pass-through overrides below add nothing to the base
        /// behaviour.
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        /// <summary>
        /// Any value other than 1, such as 0, disables the set. A missing item or a null value
        /// leaves the current states unchanged. Convert.ToInt16 throws on a value it cannot
        /// convert.
        /// </summary>
        private void EnableDisableItems()
        {
            DataItem item = this._DeviceWidget.GetItem("DEN_EnableOrionSimulation");
            if (item != null && item.Value != null)
            {
                if (Convert.ToInt16(item.Value) == 1)
                {
                    this._DeviceWidget.EnableItems(new string[] { "DEN_SimulatedTimePeriod", "DEN_OrionSimulatedTemperature", "DEN_FixedVelocity" });
                }
                else
                {
                    this._DeviceWidget.DisableItems(new string[] { "DEN_SimulatedTimePeriod", "DEN_OrionSimulatedTemperature", "DEN_FixedVelocity" });
                }
            }
        }

        /// <summary>
        /// Used for the gas density feature. It adds External_PressureInput and DEN_Compressibility
        /// to the shared items and leaves out DEN_FixedVelocity, so only EnableDisableItems sets
        /// that item.
        /// </summary>
        private void GDMEnableDisableItems()
        {
            DataItem item = this._DeviceWidget.GetItem("DEN_EnableOrionSimulation");
            if (item != null && item.Value != null)
            {
                if (Convert.ToInt16(item.Value) == 1)
                {
                    this._DeviceWidget.EnableItems(new string[] { "DEN_SimulatedTimePeriod", "DEN_OrionSimulatedTemperature", "External_PressureInput", "DEN_Compressibility" });
                }
                else
                {
                    this._DeviceWidget.DisableItems(new string[] { "DEN_SimulatedTimePeriod", "DEN_OrionSimulatedTemperature", "External_PressureInput", "DEN_Compressibility" });
                }
            }
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Used for the forks feature. It adds DEN_SimulatedQualityFactor and
        /// External_PressureInput. When both features are on, External_PressureInput is set by this
        /// helper and by GDMEnableDisableItems, and both give it the same state.
        /// </summary>
        private void VisconicEnableDisableItems()
        {
            DataItem item = this._DeviceWidget.GetItem("DEN_EnableOrionSimulation");
            if (item != null && item.Value != null)
            {
                if (Convert.ToInt16(item.Value) == 1)
                {
                    this._DeviceWidget.EnableItems(new string[] { "DEN_SimulatedTimePeriod", "DEN_SimulatedQualityFactor", "DEN_OrionSimulatedTemperature", "External_PressureInput" });
                }
                else
                {
                    this._DeviceWidget.DisableItems(new string[] { "DEN_SimulatedTimePeriod", "DEN_SimulatedQualityFactor", "DEN_OrionSimulatedTemperature", "External_PressureInput" });
                }
            }
        }
    }
}
