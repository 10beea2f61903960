/*
 * Writes the transmitter option choices made on screen to the device as HART feature items.
 * Execute turns the pending hot items into a separate send collection. The selected measurement
 * button becomes a 0/1 pair for ConcentrationMeasurementFeature_Hart and
 * PetroleumMeasurementFeature_Hart, and the custody transfer checkbox becomes 0 or 1. The
 * collection is then written, and the Screen-source hot items are cleared only after a good
 * status.
 */
using ProLink.Core;
using System.Linq;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class OrionTransmitterOptionOperationHart : PropertyGridWriteHotItemsOperation
    {

        public OrionTransmitterOptionOperationHart(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }


        /// <summary>
        /// Returns true when nothing is pending or the write succeeds. Returns false when
        /// DeathByStupidity returns false, or after showing an error box when the device rejects
        /// the write.
        /// </summary>
        public override bool Execute()
        {
            //Check if there are any changed hot items
            
            ItemValueCollection hotCollection = _DeviceWidget.GetHotItems();
            ItemValueCollection sendCollection = new ItemValueCollection();
            ItemValueCollection screenHotItems = _DeviceWidget.GetHotItemsBySource("Screen");
           
            
            //If there are no changed hot items, do nothing.
            if (hotCollection.Count == 0 && screenHotItems.Count == 0)
            {
                return true;
            }

            // Nothing is built or written when DeathByStupidity returns false.
            if (DeathByStupidity() == false)
            {
                return false;
            }
            // Only the first matching button counts, checked in the order API, CM, None. Example:
            // APIButton sends Concentration 0 and Petroleum 1, while NoneButton sends 0 for both.
            if (hotCollection.Contains("APIButton"))
            {
                sendCollection.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", 0));
                sendCollection.Add(new ItemValue("PetroleumMeasurementFeature_Hart", 1));
            }
            else if (hotCollection.Contains("CMButton"))
            {
                sendCollection.Add(new ItemValue("PetroleumMeasurementFeature_Hart", 0));
                sendCollection.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", 1));
            }
            else if (hotCollection.Contains("NoneButton"))
            {
                sendCollection.Add(new ItemValue("ConcentrationMeasurementFeature_Hart", 0));
                sendCollection.Add(new ItemValue("PetroleumMeasurementFeature_Hart", 0));
            }

            if (hotCollection.Contains("CustodyTransferFeatureCheck"))
            {
                bool result;
                // TryParse leaves result false when the value text is not a boolean, so an
                // unparsable checkbox value writes 0.
                bool.TryParse(hotCollection["CustodyTransferFeatureCheck"].Value.ToString(), out result);
                sendCollection.Add(new ItemValue("CustodyTransferFeature_Hart", result ? 1 : 0));

            }

            // When only Screen items were pending and no recognised item matched, the send
            // collection is empty and is written as is.
            StatusCode _Status = _DeviceWidget.WriteHotItems(sendCollection);
            if (!StatusCode.IsGood(_Status))
            {
                // The message combines the rejection text, the device's write-protection message
                // and the current time.
                ProlinkMessageBox.Show(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + _DeviceWidget.ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + System.DateTime.Now.ToString(),
                                      _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                      MessageBoxButtons.OK,
                                      System.Windows.MessageBoxImage.Error);
                return false;
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
            hotCollection.Clear();

            return true;
         

        }
    }
}
