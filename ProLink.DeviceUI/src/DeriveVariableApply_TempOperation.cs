/*
 * Runs the inherited hot-item write only when EnhancedDensityMode is hot and the user answers Yes
 * to the warning, returning its result; in every other case nothing is written and true is
 * returned.
 */
using ProLink.Core;
using System.Text;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class DeriveVariableApply_TempOperation : PropertyGridWriteHotItemsOperation
    {
        public DeriveVariableApply_TempOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }

        public override bool Execute()
        {
            var item = _DeviceWidget.GetItem("EnhancedDensityMode");
            bool performFunctionalExecution = true;
            if (item != null && item.IsHot)
            {
                if (MessageBox.ProlinkMessageBox.Show(ResourceProvider.GetString("DeriveVariableApplyWarningMessage"), ResourceProvider.GetString("ProLinkIII"), MessageBox.MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBox.MessageBoxResults.Yes)
                {

                    // The base write is reached only here, so when EnhancedDensityMode is not hot,
                    // other edited items stay unwritten.
                    performFunctionalExecution = base.Execute();
                }
            }
            return performFunctionalExecution;
        }
    }
}
