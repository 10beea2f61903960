/*
 * Adjusts an informational parameters widget in two ways. On every device value change it enables
 * or disables the transmitter date and time items and the SMDateTime control. Before each read it
 * relabels the core processor group and its serial number control. The enhanced core processor
 * labels are used when that feature is enabled. Otherwise 7_SensorXmtrCommFailure chooses between
 * the NoCoreProcessor and CoreProcessor labels.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System.Text;

namespace ProLink.DeviceUI
{
    public class InformationalParameters5700Mediator : WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InformationalParameters5700Mediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public InformationalParameters5700Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        /// <summary>
        /// Handles the <see cref="DeviceValueRead" /> event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs" /> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            var date = _DeviceWidget.GetControl("SMDateTime");
            // Date and time are locked only when custody transfer is licensed and write protection
            // is on; any other combination enables them again, so the state follows each value
            // change in both directions.
            if (Device.IsFeatureSetMatch("IsCustodyTransferFeatureLicensed") && _DeviceWidget.Device.WriteProtectionErrorMessage.IsWriteProtectionEnabled)
            {
                _DeviceWidget.DisableItems(new string[] { "TransmitterDate", "TransmitterTime" });
                if (date != null)
                {
                    _DeviceWidget.DisableControl(date);
                }
            }
            else
            {
                _DeviceWidget.EnableItems(new string[] { "TransmitterDate", "TransmitterTime" });
                if (date != null)
                {
                    _DeviceWidget.EnableControl(date);
                }
            }
        }

        /// <summary>
        /// Updating the core processor labels inside the informative parameter widgets.
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            //Won't do anything if there's no control
            var controlCoreProcessor = _DeviceWidget.GetControl("LayoutCoreProcessorWidget");
            var controlFinalAssemblyNumber = _DeviceWidget.GetControl("CoreProcessorFinalAssemblyNumber") as ProLinkControl;
            // Relabeling happens only when the layout control is a group control; the serial
            // number control is optional and skipped when it is not a TextControl.
            if (controlCoreProcessor is ProLinkGroupControl)
            {
                var controlCoreProcessorNEW = controlCoreProcessor as ProLinkGroupControl;
                var controlFinalAssemblyNumberNEW = controlFinalAssemblyNumber as TextControl;

                if (Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
                {
                    // Each label is set twice, on the live control and on its definition; the
                    // group's SetLabel is passed a resource key, while the serial number's
                    // SetLabel is passed the resolved text.
                    controlCoreProcessorNEW.SetLabel("EnhancedCoreProcessor");
                    controlCoreProcessorNEW.Definition.Label = _DeviceWidget.ResourceProvider.GetString("EnhancedCoreProcessor");

                    if (controlFinalAssemblyNumberNEW != null)
                    {
                        controlFinalAssemblyNumberNEW.SetLabel(_DeviceWidget.ResourceProvider.GetString("ECPSerialNumber"));
                        controlFinalAssemblyNumberNEW.Definition.Label = _DeviceWidget.ResourceProvider.GetString("ECPSerialNumber");
                    }
                }
                else
                {
                    // When this flag reads true, the group shows NoCoreProcessor; the serial
                    // number label is CPSerialNumber either way.
                    bool SensorXmtrCommFailure = Device.ReadValue<bool>("7_SensorXmtrCommFailure");
                    controlCoreProcessorNEW.SetLabel(SensorXmtrCommFailure ? "NoCoreProcessor" : "CoreProcessor");
                    controlCoreProcessorNEW.Definition.Label = SensorXmtrCommFailure ? _DeviceWidget.ResourceProvider.GetString("NoCoreProcessor") : _DeviceWidget.ResourceProvider.GetString("CoreProcessor");
                    if (controlFinalAssemblyNumberNEW != null)
                    {
                        controlFinalAssemblyNumberNEW.SetLabel(_DeviceWidget.ResourceProvider.GetString("CPSerialNumber"));
                        controlFinalAssemblyNumberNEW.Definition.Label = _DeviceWidget.ResourceProvider.GetString("CPSerialNumber");
                    }
                }
            }
        }
    }
}
