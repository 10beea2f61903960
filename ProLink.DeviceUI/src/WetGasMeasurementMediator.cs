/*
 * Drives a wet gas measurement screen along two strands. In the first, group and layout visibility
 * and a note tied to the density unit are read from the device after subscribing and after every
 * device value change. In the second, the gas standard volume flow unit and the flow cutoff lock
 * each other, recomputed after reads and after every user edit. ShowHideParameters and
 * ShowComparedtoWaterNote issue device reads, so one device value change can cause up to three
 * reads.
 */
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Infrastructure;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Wet Gas Measurement mediator
    /// </summary>
    public class WetGasMeasurementMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Construction
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public WetGasMeasurementMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// After read items
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            EnableDisableGSVUnitandGSVFlowCutOff();
        }

        /// <summary>
        /// After subscribe
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Visibility is first set once the subscription is in place, and later kept current by
            // DeviceValueChanged.
            base.AfterSubscribe(sender, eventArgs);
            ShowHideParameters();
            ShowComparedtoWaterNote();
        }

        /// <summary>
        /// Device value changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // This runs for every device value change, whichever item changed.
            base.DeviceValueChanged(sender, eventArgs);
            ShowHideParameters();
            ShowComparedtoWaterNote();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Every user edit recomputes the lock between the flow unit and the cutoff, not only
            // edits to those two items.
            EnableDisableGSVUnitandGSVFlowCutOff();
        }

        private void ShowComparedtoWaterNote()
        {
            // The note is shown only when the density unit code equals EDensityUnits.si_g_cm3. The
            // device read is skipped when the control is absent.
            IProLinkControl control = _DeviceWidget.GetControl(DD_ItemNames.SGUComparedtoWater);
            if (control != null)
            {
                int value = Device.ReadValue<int>(DD_ItemNames.DensityUnitCode);
                control.Visible = value == (short)EDensityUnits.si_g_cm3;
            }
        }

        private void ShowHideParameters()
        {
            // When enabled, the six groups are shown and the Polling layout follows the Coriolis
            // pressure compensation flag. When disabled, the groups are hidden and the Polling
            // layout keeps whatever state it had.
            bool enableWetGasMeasurement = Device.ReadValue<bool>(DD_ItemNames.EnableWetGasMeasurement);
            if (enableWetGasMeasurement)
            {
                _DeviceWidget.ShowOrHideGroups(true, DD_ItemNames.GasStandardVolume, DD_ItemNames.WaterCutDataGroup, DD_ItemNames.PressureSourceDataGroup, DD_ItemNames.TemparatureSource, DD_ItemNames.LiquidVolume, DD_ItemNames.APMSetup);

                bool enableCoriolisComp = Device.ReadValue<bool>(DD_ItemNames.EnableCoriolisPressureComp);
                if (enableCoriolisComp)
                {
                    _DeviceWidget.ShowLayout(DD_ItemNames.Polling);
                }
                else
                {
                    _DeviceWidget.HideLayout(DD_ItemNames.Polling);
                }
            }
            else
            {
                _DeviceWidget.ShowOrHideGroups(false, DD_ItemNames.GasStandardVolume, DD_ItemNames.WaterCutDataGroup, DD_ItemNames.PressureSourceDataGroup, DD_ItemNames.TemparatureSource, DD_ItemNames.LiquidVolume, DD_ItemNames.APMSetup);
            }
        }

        /// <summary>
        /// A hot cutoff disables the unit, and a hot unit disables the cutoff. Both steps always
        /// run, so two hot items leave both disabled. A missing item skips its own step only.
        /// </summary>
        private void EnableDisableGSVUnitandGSVFlowCutOff()
        {
            DataItem gsvFlowCutOff = _DeviceWidget.GetItem(DD_ItemNames.GSVFlowCutOff);
            if (gsvFlowCutOff != null)
            {
                if (gsvFlowCutOff.IsHot)
                {
                    _DeviceWidget.DisableItem(DD_ItemNames.GSVFlowRateUnitCode);
                }
                else
                {
                    _DeviceWidget.EnableItem(DD_ItemNames.GSVFlowRateUnitCode);
                }
            }

            DataItem gsvFlowRateUnitCode = _DeviceWidget.GetItem(DD_ItemNames.GSVFlowRateUnitCode);
            if (gsvFlowRateUnitCode != null)
            {
                if (gsvFlowRateUnitCode.IsHot)
                {
                    _DeviceWidget.DisableItem(DD_ItemNames.GSVFlowCutOff);
                }
                else
                {
                    _DeviceWidget.EnableItem(DD_ItemNames.GSVFlowCutOff);
                }
            }
        }
    }
}
