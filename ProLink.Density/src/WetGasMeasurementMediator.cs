/*
 * Controls the wet gas measurement page. After subscription and on every device value change, it
 * reads device settings to show or hide the wet gas groups, the Polling layout and the SGU note.
 * After reads and on user edits, it stops the GSV flow cutoff and the GSV flow rate unit from
 * being edited together.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Core;
using ProLink.Core.UI;

namespace ProLink.Density
{
    public class WetGasMeasurementMediator : WidgetMediatorBase
    {
        public WetGasMeasurementMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            EnableDisableGSVUnitandGSVFlowCutOff();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            ShowHideParameters();

            ShowComparedtoWaterNote();
        }

        /// <summary>
        /// Runs for a change to any item, not just those read below, so each change re-reads the
        /// three device values used by the visibility methods.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            ShowHideParameters();

            ShowComparedtoWaterNote();
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            EnableDisableGSVUnitandGSVFlowCutOff();
        }

        private void ShowComparedtoWaterNote()
        {
            // The note is shown only when DensityUnitCode reads exactly 90; any other code hides
            // it, and a missing control is skipped.
            int densityUnit = Device.ReadValue<int>("DensityUnitCode");

            IProLinkControl sguComparedToWater = _DeviceWidget.GetControl("SGUComparedtoWater");

            if(sguComparedToWater != null)
            {
                if(densityUnit == 90)
                    sguComparedToWater.Visible = true;
                else
                     sguComparedToWater.Visible = false;
            }

        }



        private void ShowHideParameters()
        {
            // Both flags are read from the device, not from widget items, so these rules follow
            // the device state even while the user has unsent edits.
            bool EnableWetGasMeasurement = Device.ReadValue<bool>("EnableWetGasMeasurement");
            bool CoriExtCompEnable = Device.ReadValue<bool>("EnableCoriolisPressureComp");

            if (EnableWetGasMeasurement)
            {
                // With wet gas enabled, all six groups are shown and the Polling layout follows
                // EnableCoriolisPressureComp.
                _DeviceWidget.ShowOrHideGroups(true, new string[] { "GasStandardVolume", "WaterCutDataGroup", "PressureSourceDataGroup", "TemparatureSource", "LiquidVolume", "APMSetup" });
 
                if (CoriExtCompEnable)
                {
                    _DeviceWidget.ShowLayout("Polling");
                }
                else
                    _DeviceWidget.HideLayout("Polling");

            }
            else
            {
                // With wet gas disabled, the six groups are hidden and the Polling layout is left
                // in whatever state it had.
                _DeviceWidget.ShowOrHideGroups(false, new string[] { "GasStandardVolume","WaterCutDataGroup", "PressureSourceDataGroup", "TemparatureSource", "LiquidVolume", "APMSetup" });
            }

        }

        /// <summary>
        /// A hot cutoff disables the unit code and a hot unit code disables the cutoff; each one is
        /// enabled again as soon as the other isn't hot, and a missing item is skipped.
        /// </summary>
        private void EnableDisableGSVUnitandGSVFlowCutOff()
        {
            var GsvFlowCutoff = _DeviceWidget.GetItem("GSVFlowCutOff");
            if (GsvFlowCutoff != null)
            {
                if (GsvFlowCutoff.IsHot)
                    _DeviceWidget.DisableItem("GSVFlowRateUnitCode");
                else
                    _DeviceWidget.EnableItem("GSVFlowRateUnitCode");
            }

            var GSVFlowRateUnit = _DeviceWidget.GetItem("GSVFlowRateUnitCode");
            if (GSVFlowRateUnit != null)
            {
                if (GSVFlowRateUnit.IsHot)
                    _DeviceWidget.DisableItem("GSVFlowCutOff");
                else
                    _DeviceWidget.EnableItem("GSVFlowCutOff");
            }
        }
    }
}
