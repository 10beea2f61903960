/*
 * Asks for confirmation before writing pending hot items when EnhancedDensityMode has a pending
 * change, and hands the write to the base property-grid operation only on a Yes answer.
 */
using ProLink.MessageBox;
using System;
using System.Threading.Tasks;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Class DeriveVariableApplyTempOperation.
    /// </summary>
    public class DeriveVariableApplyTempOperation : PropertyGridWriteHotItemsOperation
    {

        public DeriveVariableApplyTempOperation(Core.Client.IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        { }
        public override async Task<bool> ExecuteAsync()
        {
            var item = _DeviceWidget.GetItem("EnhancedDensityMode");
            var retval = true;
            // If the item is absent or not hot, nothing is written and true is returned; a No
            // answer also returns true without writing anything.
            if (item != null && item.IsHot)
            {
                var response = await ProlinkMessageBox.Show(ResourceProvider.GetString("DeriveVariableApplyWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Question, false);
                if(response == MessageBoxResults.Yes)
                {
                    retval = await base.ExecuteAsync();
                }
            }
            return retval;
        }

    }
}
