/*
 * Writes the widget's pending hot items, then starts an asynchronous refresh, returning true
 * whatever the write reports.
 */
namespace ProLink.DeviceUI {
	using ProLink.Core;
	using ProLink.Core.Client;

	public class WriteConfigFlowItemOperation : OperationBase {
		public WriteConfigFlowItemOperation(IDeviceWidget DeviceDataConfiguration)
			: base(DeviceDataConfiguration) {
		}

		public override bool Execute() {
			_DeviceWidget.WriteHotItems();
			_DeviceWidget.RefreshAsync();
			return true;
		}


	}


}
