/*
 * Writes a property grid's pending edits, guarding three flow-rate unit codes (mass, volume and
 * GSV) on device type codes 44, 43, 73 and 74. If any hot item is one of those codes, the user is
 * asked once. On Yes, every pending unit-code edit among them is reset to the device's value, its
 * matching cutoff item is enabled, and true is returned without calling the base write. On No, or
 * when no such edit is pending, the base write runs and its result is returned.
 */
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class FlowConfigurationWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        #region Constructor
        public FlowConfigurationWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods
        public override bool Execute()
        {
            bool Isok = false;

            bool FlowRateUnitCodeModified = false;

            if ((_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 44 || (_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 43 || (_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 73 || (_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 74)
            {
                ItemValueCollection CollectionHotItem = _DeviceWidget.GetHotItems();
                if (CollectionHotItem != null)
                {
                    // Check to if there is any change in any of the unit code
                    foreach (var item in CollectionHotItem.Select(x => x.Name))
                    {
                        if (item == "StdOrSpclMassFlowRateUnitCode" || item == "StdOrSpclVolumeFlowRateUnitCode" || item == "GSVFlowRateUnitCode")
                        {
                            if (ProlinkMessageBox.Show(ResourceProvider.GetString("APIFlowScreenWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Exclamation) != MessageBoxResults.Yes)
                                break;
                            FlowRateUnitCodeModified = true;
                            Isok = true;
                            break;
                        }
                    }
                    // If user clicks Yes
                    if (Isok)
                    {
                        // A second pass over all hot items resets each pending unit code, not only
                        // the one that triggered the prompt.
                        foreach (var item in CollectionHotItem.Select(x => x.Name))
                        {
                            // If any of the hot item is the unit code
                            if (item == "StdOrSpclMassFlowRateUnitCode" || item == "StdOrSpclVolumeFlowRateUnitCode" || item == "GSVFlowRateUnitCode")
                            {
                                DataItem hotDI = _DeviceWidget.GetOrCreateBindableDataItem(item);
                                if (hotDI != null)
                                {
                                    var dataItem = hotDI as EnumDataItem;
                                    //Assign the Value to device value
                                    hotDI.Value = dataItem.DeviceValue;
                                    hotDI.IsHot = false;
                                    // Enable Low Volume Cutoff, Low Mass Cutoff and GSV Flow Cutoff
                                    if (_DeviceWidget != null)
                                    {
                                        // Each unit code enables its own cutoff: mass enables
                                        // MassFlowCutoffForDigitalOutputs, volume enables
                                        // VolumeFlowCutoffForDigitalOutputs, and GSV enables
                                        // GSVFlowCutOff.
                                        switch (item)
                                        {
                                            case "StdOrSpclMassFlowRateUnitCode":
                                                _DeviceWidget.EnableItem("MassFlowCutoffForDigitalOutputs");
                                                break;
                                            case "StdOrSpclVolumeFlowRateUnitCode":
                                                _DeviceWidget.EnableItem("VolumeFlowCutoffForDigitalOutputs");
                                                break;
                                            case "GSVFlowRateUnitCode":
                                                _DeviceWidget.EnableItem("GSVFlowCutOff");
                                                break;
                                            default:
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // After discarded unit edits the method returns true without writing; otherwise it
            // returns the base write's result, since FlowRateUnitCodeModified is false on that
            // path.
            if (!FlowRateUnitCodeModified)
            {
                if (base.Execute())
                    return true;
            }
            return FlowRateUnitCodeModified;
        }
        #endregion
    }
}
