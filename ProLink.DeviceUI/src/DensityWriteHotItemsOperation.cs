/*
 * Writes a property grid's pending edits, but for device type codes 44, 43, 73 and 74 it first
 * intercepts a pending DensityUnitCode change. The user is warned, and on Yes the unit edit is
 * reset to the device's value, LowDensityCutoff is enabled, and false is returned without writing.
 * On No, with no unit change, or for any other device type, the base write runs. When that write
 * succeeds, LowDensityCutoff and DensityUnit are enabled and the widget is refreshed
 * synchronously.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class DensityWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        #region Constructor
        public DensityWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods
        public override bool Execute()
        {
            bool DensityUnitModified = false;

            if ((_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 44 || (_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 43 || (_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 73 || (_DeviceWidget.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 74)
            {
                ItemValueCollection CollectionHotItem = _DeviceWidget.GetHotItems();
                if (CollectionHotItem != null)
                {
                    if (CollectionHotItem.Contains("DensityUnitCode"))
                    {
                        if (ProlinkMessageBox.Show(ResourceProvider.GetString("APIFlowScreenWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Exclamation) == MessageBoxResults.Yes)
                        {
                            DensityUnitModified = true;
                            // Setting Value back to DeviceValue and clearing IsHot undoes the
                            // pending unit edit in the widget.
                            DataItem hotDI = _DeviceWidget.GetOrCreateBindableDataItem("DensityUnitCode");
                            if (hotDI != null)
                            {
                                var dataItem = hotDI as EnumDataItem;
                                //Assign the Value to device value
                                hotDI.Value = dataItem.DeviceValue;
                                hotDI.IsHot = false;
                                // Enable Low Density Cutoff
                                if (_DeviceWidget != null)
                                    _DeviceWidget.EnableOrDisableItems(true, "LowDensityCutoff");
                            }
                        }
                    }
                }
            }
            // A discarded unit edit always returns false, so the caller sees no write; only a
            // successful base write returns true.
            if (!DensityUnitModified)
            {
                bool isOk = base.Execute();

                if (!isOk)
                {
                    return isOk;
                }
                else 
                {
                    // After a good write both items are enabled and the widget is re-read, so the
                    // grid shows what the device now holds.
                    DataItem LowDensityCutoff = _DeviceWidget.GetItem("LowDensityCutoff");
                    if (LowDensityCutoff != null)
                    {
                        LowDensityCutoff.Enabled = true;
                    }

                    DataItem DensityUnit = _DeviceWidget.GetItem("DensityUnit");
                    if (DensityUnit != null)
                    {
                        DensityUnit.Enabled = true;
                    }
                    _DeviceWidget.RefreshSync();
                    return isOk;
                }
            }
            else
                return false;
        }
        #endregion

    }
}
