/*
 * Writes a property grid's pending edits, except that on device type codes 73 and 74 a pending
 * FlowVelocityUnits edit first prompts the user. On Yes the edit is reset to the device's value,
 * its hot flag is cleared, and false is returned without writing. Otherwise the base write runs
 * and its result is returned.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class VelocityWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        #region Constructor
        public VelocityWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods
        public override bool Execute()
        {
            bool VelocityUnitCodeModified = false;
            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 73 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 74)
            {
                ItemValueCollection CollectionHotItem = _DeviceWidget.GetHotItems();
                if (CollectionHotItem != null)
                {
                    if (CollectionHotItem.Contains("FlowVelocityUnits"))
                    {
                        if (ProlinkMessageBox.Show(ResourceProvider.GetString("APIFlowScreenWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
                        {
                            VelocityUnitCodeModified = true;
                            DataItem hotDI = _DeviceWidget.GetOrCreateBindableDataItem("FlowVelocityUnits");
                            if (hotDI != null)
                            {
                                // Resetting Value to DeviceValue and clearing IsHot undoes the
                                // pending unit edit in the widget.
                                var dataItem = hotDI as EnumDataItem;
                                //Assign the Value to device value
                                hotDI.Value = dataItem.DeviceValue;
                                hotDI.IsHot = false;
                            }
                        }
                    }
                }
            }
            // Only a successful base write returns true; a discarded unit edit returns false.
            if (!VelocityUnitCodeModified)
            {
                if (base.Execute())
                    return true;
            }
            return false;
        }
        #endregion
    }
}
