/*
 * Turns a single pending transmitter option change into device writes. Execute refuses more than
 * one changed hot item and shows an information message instead. The accepted item is then mapped:
 * the API and CM buttons set UserEnableAPI or UserEnableCM to 1, None clears both, and any other
 * item is treated as the custody transfer checkbox, which moves FeatureKeyCode up or down by one
 * from the value currently on the device. All hot items are cleared only after a good write
 * status.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class OrionTransmitterOptionsOperation  : PropertyGridWriteHotItemsOperation
    {

        public OrionTransmitterOptionsOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration) { }


        /// <summary>
        /// Returns true when nothing is pending; otherwise returns the write status as a bool, or
        /// false on a blocked selection or when DeathByStupidity returns false.
        /// </summary>
        public override bool Execute()
        {
            
            //Check if there are any changed hot items
            ItemValueCollection _HotItemValueCollection = _DeviceWidget.GetHotItems();
            ItemValueCollection hotCollection = new ItemValueCollection();
            ItemValueCollection screenHotItems = _DeviceWidget.GetHotItemsBySource("Screen");

            //If there are no changed hot items, do nothing.
            if (_HotItemValueCollection.Count == 0 && screenHotItems.Count == 0)
            {
                return true;
            }

            //If there is more than 1 hot item, display a message.
            if (_HotItemValueCollection.Count > 1)
            {
                // Only one option may change per write. The message joins the selection text, the
                // current time and a context string.
                string msg = _DeviceWidget.ResourceProvider.GetString("TransmitterOptionSelection");
                
                
                

                ProlinkMessageBox.Show(msg + " \n " + DateTime.Now.ToString() + " \n " + _DeviceWidget.ResourceProvider.GetString("TransmitterOptionsContext"),
                                     _DeviceWidget.ResourceProvider.GetString("ProLinkIII"),
                                     MessageBoxButtons.OK,
                                     System.Windows.MessageBoxImage.Information);
                return false;

            }
          // Checked only after the single-item rule, and before any value is built or written.
          if (DeathByStupidity() == false)
          {
              return false;
          }
        
			 
            // Because of the count check above, this loop runs at most once. With no general hot
            // items but pending Screen items it does not run, and an empty collection is written.
            foreach (string item in _HotItemValueCollection.Select(x => x.Name))
            {
                if (item == "APIButton")
                {
                        hotCollection.Add( new ItemValue("UserEnableAPI", 1));
                }
                else if (item == "CMButton")
                {
                        hotCollection.Add( new ItemValue("UserEnableCM", 1));
                }
                else if (item == "NoneButton")
                {
                    hotCollection.Add(new ItemValue("UserEnableCM", 0));
                    hotCollection.Add(new ItemValue("UserEnableAPI", 0));
                }
                else
                {
                    // Any name other than the three buttons is handled as the custody-transfer
                    // change, and the checkbox value is read under its fixed name, not under the
                    // loop's item name.
                    bool result;
                    bool.TryParse(_HotItemValueCollection["CustodyTransferFeatureCheck"].Value.ToString(), out result);

                    int newVal;
                    // FeatureKeyCode is adjusted relative to the value read now. Example: a read
                    // of 10 with the checkbox True writes 11; with the checkbox False it writes 9.
                    int oldVal = _DeviceWidget.Device.ReadValue<int>("FeatureKeyCode");

                    if (!result)
                    {
                        newVal = (oldVal - 1);
                    }
                    else
                    {
                        newVal = (oldVal + 1);
                    }
                    hotCollection.Add( new ItemValue("FeatureKeyCode", newVal));
                } 
            }

            // On a good status every hot item is cleared, not only the Screen ones; on failure the
            // items are kept and the rejection message is shown under the TransmitterOptions
            // title.
            StatusCode _Status = _DeviceWidget.WriteHotItems(hotCollection);
            if (StatusCode.IsGood(_Status))
            {
                _DeviceWidget.ClearAllHotItems();
            }
            else
            {
                ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(this.Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString(),
                                      ResourceProvider.GetString("TransmitterOptions"),
                                      MessageBoxButtons.OK,
                                      System.Windows.MessageBoxImage.Error);
            }
            // The fetched collection is emptied whatever the status.
            _HotItemValueCollection.Clear();
            return StatusCode.IsGood(_Status);

            

        }
    }
}
