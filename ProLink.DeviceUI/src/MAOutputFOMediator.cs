/*
 * Manages the primary and secondary mA output fault actions. Setup copies the device's secondary
 * fault code into the widget's mAFaultAction choice. Each read re-applies the enable rules for
 * both fault settings and decides whether the MA02 group is visible. A user change to either fault
 * choice updates the enable state and, for codes 0 and 1, writes the code back to the device
 * through a one-item batch write.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    public class MAOutputFOMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
         public MAOutputFOMediator( string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition )
            : base( name, dataConfiguration,widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            int faultSelection = Device.ReadValue<int>("SecondaryOutputFaultCode");

            EnumDataItem enumItem = _DeviceWidget.GetItem("mAFaultAction") as EnumDataItem;
            // The seed is skipped when the item is missing or not an EnumDataItem; the hot-item
            // clear still runs afterwards, so it also covers any value seeded here.
            if(enumItem != null)enumItem.SetManualValue(faultSelection, false);

            _DeviceWidget.ClearAllHotItems();

        }

        public override void AfterReadItems( object source, ResultValueItemsEventArgs eventArgs )
        {
            base.AfterReadItems( source, eventArgs );

            Customize(eventArgs.ItemValueResultCollection);

        }


        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            if (itemValueResultCollection != null && itemValueResultCollection.Contains("PrimaryOutputFaultCode"))
            {               
                EnableDisableControls(Convert.ToInt32(itemValueResultCollection["PrimaryOutputFaultCode"].Value), "PrimaryMaOutputFaultSetting");
            }

            // The secondary setting follows the widget's mAFaultAction choice, not a value from
            // this read.
            EnumDataItem enumItem = _DeviceWidget.GetItem("mAFaultAction") as EnumDataItem;
            if (enumItem != null)
            { 
                EnableDisableControls(Convert.ToInt32(enumItem.Value), "SecondaryMaOutputFaultSetting");
            }

            bool enableGroup02 = false;
            int deviceCode = Device.Identity.DeviceTypeCode;
            int boardType = Device.Identity.BoardType;
            // MA02 is shown for codes 36 and 22, and for code 52 with board type 14 or 15, only
            // when channel B is assigned type 3. Codes 38 and 65 always show it, and every other
            // case hides it. Example: code 52 with board type 13 hides it even when channel B is
            // 3.
            if (Device.Identity.DeviceTypeCode == 36 || (Device.Identity.DeviceTypeCode == 52 && (boardType == 14 || boardType == 15) || Device.Identity.DeviceTypeCode == 22))
            {
                if (Device.ReadValue<int>("OutputChannelBTypeAssignment") == 3)
                {
                    enableGroup02 = true;
                }
               
            }
            else if (Device.Identity.DeviceTypeCode == 38 || Device.Identity.DeviceTypeCode == 65)
            {
                enableGroup02 = true;
            }

            if (enableGroup02)
            {
                _DeviceWidget.ShowGroup("MA02");
            }
            else
            {
                _DeviceWidget.HideGroup("MA02");
            }
        }

        private void EnableDisableControls(int value, string controlName)
        {
            // Only fault codes 0 and 1 enable the named setting; for example, 2 disables it.
            bool isEnabled = (value == 0 || value == 1) ? true : false;
            _DeviceWidget.EnableOrDisableItems(isEnabled, controlName);
        }

        public override void UserValueChanged( object sender, DataItemEventArgs eventArgs )
        {
            base.UserValueChanged( sender, eventArgs );


            if (eventArgs.Item.Name == "mAFaultAction")
            {
                int faultSelection = Convert.ToInt32(eventArgs.Item.Value);
                // The secondary code is written to the device at once for every choice, then
                // written again through SetFaultAction when it is 0 or 1.
                Device.Write("SecondaryOutputFaultCode", faultSelection);

                EnableDisableControls(faultSelection, "SecondaryMaOutputFaultSetting");

                if (faultSelection == 0 || faultSelection == 1) SetFaultAction(0x03, faultSelection);
            }
            else if (eventArgs.Item.Name == "PrimaryOutputFaultCode")
            {
                int selection = Convert.ToInt32(eventArgs.Item.Value);

                EnableDisableControls(selection, "PrimaryMaOutputFaultSetting");
                if (selection == 0 || selection == 1) SetFaultAction(0x00, selection);
            }

        }

        /// <summary>
        /// Maps output type 0 to the primary fault code item and 3 to the secondary one, then
        /// writes Code as a single-item collection through the device's batch write.
        /// </summary>
        private void SetFaultAction(int OutputType, int Code)
        {
            string itemName = string.Empty;

            if (OutputType == 0) itemName = "PrimaryOutputFaultCode";
            else if (OutputType == 3) itemName = "SecondaryOutputFaultCode";

            ItemValueCollection iv = new ItemValueCollection();

            ItemValue iValue = new ItemValue();
            iValue.Name = itemName;
            iValue.Value = Code;

            ItemResultCollection ierv = null;
            DiagnosticInfoCollection diagInfoCollection = null;
            iv.Add(iValue);
            
                bool isWriteSuccessful = StatusCode.IsGood(Device.Write(new OperationContext(), iv, out ierv, out diagInfoCollection));
        }
    }
} // end namespace
