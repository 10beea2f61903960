/*
 * Turns the old and new device choices on the screen into one SelectDeviceType value. Execute
 * checks SelectOldDevice and SelectNewDevice and sets the SelectDeviceType definition's Value to
 * "0" for old or "1" for new, for the one reading "True". It then clears the hot items whose
 * source is Screen and returns true.
 */
using ProLink.Core;
using ProLink.DataEntityLibrary;
using ProLink.Core.Configuration;
using ProLink.Core.Client; 
namespace ProLink.DeviceUI
{
    public class SelectDeviceTypeOperation : WriteHotItemsOperation, IOperation
    {
        /// <summary>
        /// Class for Select Device Type Operation
        /// </summary>
        /// <param name="DeviceDataConfiguration">DeviceDataConfiguration</param>
        public SelectDeviceTypeOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Method for Executing the SelectDeviceType
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            var PointNames = new[] { "SelectOldDevice", "SelectNewDevice" };            
            foreach (var name in PointNames)
            {
                var DeviceType = Device.GetDataItemDefinition("SelectDeviceType");
                var Devicename = _DeviceWidget.GetItem(name);
                // Only the exact string "True" counts; if both items read "True", SelectNewDevice
                // is checked last and its "1" stays.
                if ((DeviceType != null) && (Devicename.Value != null) && (Devicename.Value.ToString() == "True"))
                {
                    switch (name)
                    {
                        case "SelectOldDevice":
                            DeviceType.Value = "0";
                            break;

                        case "SelectNewDevice":
                            DeviceType.Value = "1";
                            break;
                    }
                }
            }
            // Clearing runs even when neither choice was set, in which case the SelectDeviceType
            // value is left as it was.
            _DeviceWidget.ClearHotItemsBySource("Screen");   
            return true;
        }
    }
}
