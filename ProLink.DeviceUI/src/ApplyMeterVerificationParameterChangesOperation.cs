/*
 * Writes the pending changes that belong to the advanced-settings factory-values layout and
 * reports a rejected write with an error box. The layout name depends on the IsMCValnelioV623
 * feature flag, and hot items outside the layout are not written here.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Controls;
using MessageBoxImage = System.Windows.MessageBoxImage;

namespace ProLink.DeviceUI
{
    public class ApplyMeterVerificationParameterChangesOperation : OperationBase, IOperation
    {
        public ApplyMeterVerificationParameterChangesOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }

        public override bool Execute()
        {
            bool result = true;

            ItemValueCollection collectionItem = new ItemValueCollection();
            IProLinkControl densityCalibrationFactorsGroup;
            // The Valnelio layout replaces the standard one only when that feature is enabled;
            // either one is read as a ProLinkStackLayout below.
            if (Device.IsFeatureEnabled("IsMCValnelioV623"))
            {
                densityCalibrationFactorsGroup = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValuesLayout_Valnelio");
            }
            else
            {
                densityCalibrationFactorsGroup = _DeviceWidget.GetControl("AdvancedSettingsShowFactoryValuesLayout");
            }

            ItemValueCollection allHotItems = _DeviceWidget.GetHotItems();
            StatusCode res = StatusCode.Good;
            var flowCalibrationFactorsGroup = densityCalibrationFactorsGroup as ProLinkStackLayout;

            foreach (ItemValue curItem in allHotItems.Where(x => flowCalibrationFactorsGroup.ControlList.Contains(x.Name)))
            {
                collectionItem.Add(curItem);
            }

            // If DeathByStupidity returns false, the operation ends before the write.
            if (!DeathByStupidity()) return false;

            res = _DeviceWidget.WriteItemsAndClear(collectionItem);

            // The message joins the rejection text, the write-protection message and the current
            // time. The result is false only for a status that IsGood rejects.
            if (!StatusCode.IsGood(res))
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + "\n" + DateTime.Now.ToString(), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                result = false;
            }
            else
            {
                result = true;
            }

            return result;
        }
    }
}
