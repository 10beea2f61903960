/*
 * Restricts and synchronises output variable mappings on a device widget by device type code.
 * After each read, types 41, 39 and 37 have FreqPulseOutputVariableCode disabled, and type 37 with
 * the Batcher feature also has the HART secondary and quaternary variable codes disabled; type 21
 * skips this step. Before a write on a HART connection for those three types, a change to
 * PrimaryMAOVariableCode is copied into FreqPulseOutputVariableCode unless that item is already
 * being written.
 */
using ProLink.Core.Client;
using System.Linq;
using ProLink.Core;
namespace ProLink.DeviceUI
{
    public class VariableMappingMediator : WidgetMediatorBase
    {
        public VariableMappingMediator(string name, IDeviceWidget dataConfiguration, Core.WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            
            if (Device.Identity.DeviceTypeCode != 21)
            {
                EnableDisableControls();
            }
        }

        private void EnableDisableControls()
        {
           
            // Items are only disabled here; nothing in this method enables them again.
            if (Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 37)
            {
                _DeviceWidget.DisableItem("FreqPulseOutputVariableCode");
            }

            if (Device.Identity.DeviceTypeCode == 37 && Device.IsFeatureEnabled("Batcher"))
            {
                _DeviceWidget.DisableItem("SecondaryVariableCodeHART");
                _DeviceWidget.DisableItem("QuaternaryVariableCodeHART");
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // On a non-HART connection the write collection is passed on unchanged.
            if (!Device.IsFeatureEnabled("IsHart")) return;

            if (Device.Identity.DeviceTypeCode == 41 || Device.Identity.DeviceTypeCode == 39 || Device.Identity.DeviceTypeCode == 37)
            {
                // Example: writing PrimaryMAOVariableCode = 5 alone adds
                // FreqPulseOutputVariableCode = 5. When the write also carries
                // FreqPulseOutputVariableCode, that explicit value is kept.
                if (eventArgs.ItemValueCollection.Contains("PrimaryMAOVariableCode") && !eventArgs.ItemValueCollection.Contains("FreqPulseOutputVariableCode"))
                {
                    var newVal = eventArgs.ItemValueCollection["PrimaryMAOVariableCode"];
                    var item = new ItemValue("FreqPulseOutputVariableCode") {Value = newVal.Value};
                    eventArgs.ItemValueCollection.Add(item);
                }
            }
        }
    }
}
