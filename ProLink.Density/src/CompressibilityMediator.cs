/*
 * Keeps the DEN_BaseCompressibility item of a device widget enabled only while the device reports
 * the IsOrionRelativeDensity feature, checking once after items are read and again whenever
 * GasMeasurementType changes.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace ProLink.Density
{
    public class CompressibilityMediator : WidgetMediatorBase, IWidgetMediator
    {
        //****************************************************************************
        /// <summary>Constructor
        /// </summary>
        public CompressibilityMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        //****************************************************************************-
        /// <summary>Account for some fun dependencies
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Base handling runs before the feature check, so the enable or disable chosen here is
            // applied after it.
            base.AfterReadItems(source, eventArgs);
            if (Device.IsFeatureEnabled("IsOrionRelativeDensity"))    // ONLY WHEN DENSITY IS RELATIVE DENSITY
                _DeviceWidget.EnableItem("DEN_BaseCompressibility");
            else
            {
                _DeviceWidget.DisableItem("DEN_BaseCompressibility");
            }
        }

        //***********************************************************************
        /// <summary>A device value changed from whence it otherwise was
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only a GasMeasurementType change re-evaluates the feature; the cast requires the
            // changed item to derive from DataItemBase, otherwise it throws InvalidCastException.
            if (((DataItemBase)eventArgs.Item).Name == "GasMeasurementType")
            {
                // Same rule as in AfterReadItems, so the item follows the feature after a
                // measurement type change.
                if (Device.IsFeatureEnabled("IsOrionRelativeDensity"))    // ONLY WHEN DENSITY IS RELATIVE DENSITY
                    _DeviceWidget.EnableItem("DEN_BaseCompressibility");
                else
                    _DeviceWidget.DisableItem("DEN_BaseCompressibility");
            }
        }
    }
}
