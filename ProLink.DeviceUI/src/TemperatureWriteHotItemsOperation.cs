/*
 * Writes a property grid's pending edits after two checks. For device type codes 44, 43, 73 and
 * 74, a pending TemperatureUnitCode edit prompts the user; on Yes the edit is reset to the
 * device's value, ExternalTemperatureInput is enabled, and the base write is skipped. For any
 * device, if Resistance0 exceeds Resistance100 and either one was edited, a rejection box is shown
 * and nothing is written. The method returns true only when the base write runs and succeeds.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class TemperatureWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        #region Constructor
        public TemperatureWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods
        public override bool Execute()
        {
            bool TemperatureUnitModified =false;
            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 44 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 43 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode==73 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode==74)
            {
                ItemValueCollection CollectionHotItem = _DeviceWidget.GetHotItems();
                if (CollectionHotItem != null)
                {
                    // If any of the hot item is the unit code
                    if (CollectionHotItem.Contains("TemperatureUnitCode"))
                    {
                        if (ProlinkMessageBox.Show(ResourceProvider.GetString("APIFlowScreenWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
                        {
                            TemperatureUnitModified = true;
                            // Resetting Value to DeviceValue and clearing IsHot undoes the pending
                            // unit edit in the widget.
                            DataItem hotDI = _DeviceWidget.GetOrCreateBindableDataItem("TemperatureUnitCode");
                            if (hotDI != null)
                            {
                                var dataItem = hotDI as EnumDataItem;
                                //Assign the Value to device value
                                hotDI.Value = dataItem.DeviceValue;
                                hotDI.IsHot = false;
                                if (_DeviceWidget != null)
                                    _DeviceWidget.EnableItem("ExternalTemperatureInput");                                
                            }
                        }
                    }
                }
            }

            // Check if Resistance 0 has greater value than Resistance100
            ProLink.Core.Client.DataItem RTD0Value = _DeviceWidget.GetItem("Resistance0");
            // This check runs even after a unit edit was discarded and compares the widget's
            // values: 110 against 100 is rejected, while 100 against 138.5, or two equal values,
            // passes.
            ProLink.Core.Client.DataItem RTD100Value = _DeviceWidget.GetItem("Resistance100");
            if (RTD0Value != null && RTD100Value != null)
            {
                if ((Convert.ToDouble(RTD0Value.Value) > Convert.ToDouble(RTD100Value.Value)))
                {
                    // Only a pair in which at least one value was edited is rejected, so unedited
                    // values already held in this order do not block writes of other items.
                    if (RTD0Value.IsHot || RTD100Value.IsHot)
                    {
                        ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                                       _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                                                      "\n" + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("Configuration") + "-" + ResourceProvider.GetString("TemperatureConfiguration"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                        return false;
                    }
                }
            }
            
            // A discarded unit edit returns false here, whereas the flow-rate operation returns
            // true in that case.
            if (!TemperatureUnitModified)
            {
                if (base.Execute())
                    return true;
            }
            return false;
        }
        #endregion
    }
}
