/*
 * Writes a property grid's pending edits, first showing a calibration warning when
 * FlowSignalOffsetAtZeroFlow has been edited.
 */
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.MessageBox;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ZeroCalWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
    {
        #region Constructor
        public ZeroCalWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        #region Public Methods
        public override bool Execute()
        {
            DataItem di = _DeviceWidget.GetItem("FlowSignalOffsetAtZeroFlow");
            // The warning has only an OK button, so the base write runs in every case and its
            // result is returned.
            if (di != null && di.IsHot)
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("CalibrationWarning"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Warning);
            }

            bool isOk = base.Execute();

            return isOk;
        }
        #endregion
    }
}
