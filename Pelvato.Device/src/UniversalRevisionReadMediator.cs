using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Description of UniversalRevisionReadMediator.
    /// </summary>
    internal class UniversalRevisionReadMediator
    : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="UniversalRevisionReadMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public UniversalRevisionReadMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region public fields
        #endregion

        #region protected inherited methods and fields
        #endregion

        #region private fields
        #endregion

        #region constants
        #endregion

        #region properties
        #endregion

        #region public methods

        #region Read Actions
        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            
            base.InitializeSubscription();
            // The device value is read before the item check so the screen item shows the device
            // revision, and clearing the hot flag keeps that value from counting as a user edit.
            int intUniversalRevision = Device.ReadValue<int>("UniversalRevision");
                        
            if (_DeviceWidget.GetItem("UniversalRevisionScreen") != null)
            {
                _DeviceWidget.SetValue("UniversalRevisionScreen", intUniversalRevision);
                _DeviceWidget.ClearHotItem("UniversalRevisionScreen");
            }
        }

        /// <summary>
		/// Handles the AfterWriteItems event.
		/// </summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
        {
            base.AfterWriteItems(source, eventArgs);
            // After a write that included the screen item, its hot flag is cleared so it no longer
            // counts as pending.
            if (eventArgs.ItemResultCollection.Contains("UniversalRevisionScreen"))
            {
                _DeviceWidget.ClearHotItem("UniversalRevisionScreen");
            }
        }

        /// <summary>
		/// Handles the AfterReadItems event.
		/// </summary>
		/// <param name="source">The source of the event.</param>
		/// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // On Modbus devices none of this runs: the field lock and the burst visibility check
            // are both skipped.
            if (!_DeviceWidget.Device.IsFeatureEnabled("IsModbus"))
            {
                DataItem itemModPollIDVar = _DeviceWidget.GetItem("700HartDevID_700");
                if (itemModPollIDVar == null || itemModPollIDVar.Value == null)
                {

                    // With no poll value read there is nothing to judge the lock by, so the
                    // field's enabled state and the burst check are left as they were.
                    return;
                }
                //Based on the HartPollAddress value , the item will be enabled/disabled.
                var item700 = _DeviceWidget.GetControl("700HartDevID_700");
                if (_DeviceWidget.Name != "DeviceInfoWidget")
                {
                    // The field stays editable only while the poll value is zero or below; any
                    // positive value locks it.
                    item700.Enabled = Convert.ToInt32(itemModPollIDVar.Value) <= 0;
                }
                else
                {
                    // On the device info widget the field is always read-only, whatever the poll
                    // value.
                    item700.Enabled = false;
                }

                var ident = Device.Identity;
                // The burst visibility check runs only for type codes 115 and 111, and for 61 when
                // the vendor code is 38.
                if (ident.DeviceTypeCode == 115 || ident.DeviceTypeCode == 111 || ((ident.DeviceTypeCode == 61) && (ident.VendorCode == 38)))
                {
                    BurstCommandnumberConditionCheck();
                }


            }
           
        }
        #endregion

        #region Write Actions
        /// <summary>
        /// when remotes devices triggers the read and write
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Updates the edit screen after recommission

            base.DeviceValueChanged(sender, eventArgs);

            var ident = Device.Identity;
            if (ident.DeviceTypeCode == 115 || ident.DeviceTypeCode == 111 || ((ident.DeviceTypeCode == 61) && (ident.VendorCode == 38)))
            {
                BurstCommandnumberConditionCheck();
            }

            // Advanced Burst Mode does not disable in edit screen Start.

            DataItem compMode = _DeviceWidget.GetItem("ActualCompensationMode");
            // Compensation modes 2 and 3 force burst mode off: a set flag is written back as 0 and
            // the item is locked; any other mode unlocks it.
            if ((null != compMode) && (null != compMode.Value))
            {
                DataItem burstModeItem = _DeviceWidget.GetItem("EnableHARTBurstMode");

                if (null != burstModeItem && null != burstModeItem.Value)
                {
                    if (((compMode.Value).ToString() == "2") || ((compMode.Value).ToString() == "3"))
                    {
                        if ((burstModeItem.Value).ToString() == "1")
                        {
                            // Only a value of "1" is written; a flag already at 0 causes no device
                            // write.
                            Device.Write("EnableHARTBurstMode", 0);
                        }
                        burstModeItem.Enabled = false;
                    }
                    else
                    {
                        burstModeItem.Enabled = true;
                    }

                }
            }

            // Advanced Burst Mode does not disable in edit screen End.
        }

        /// <summary>
        /// Read Universal Revision
        /// </summary>
        public void ReadUniversalRevision()
        {
            DataItem itemread = _DeviceWidget.GetItem("UniversalRevisionScreen");
            int intUniversalRevision = Device.ReadValue<int>("UniversalRevision");
            // Itemread is used without a null check, so the screen item must exist on this widget.
            if (Convert.ToInt16(itemread.Value) != intUniversalRevision)
            {
                // When the screen value differs from the device, the device item is flagged hot
                // rather than overwriting the screen value.
                _DeviceWidget.SetHotItem("UniversalRevision");
            }
            else
            {
                _DeviceWidget.SetValue("UniversalRevisionScreen", intUniversalRevision);
                _DeviceWidget.ClearHotItem("UniversalRevisionScreen");
            }

        }

        /// <summary>
        /// This is for checking burst condition 
        /// </summary>
        private void BurstCommandnumberConditionCheck()
        {
            // 7300 and 800D edit view burst mode selections are not matching view mode. 
            // When burst mode in Data Items has a value in Ham and Cat, will keep the gui in sync with Data Items parameters
            DataItem dataItemBrstMd1 = _DeviceWidget.GetItem("compat_burst_mode_0");
            DataItem dataItemBrstMd2 = _DeviceWidget.GetItem("compat_burst_mode_1");
            DataItem dataItemBrstMd3 = _DeviceWidget.GetItem("compat_burst_mode_2");

            // Each compatibility burst mode slot shows or hides its own command field; slot 0
            // pairs with burst_command_number.
            PassBurstmodeDataItemObject(dataItemBrstMd1, "burst_command_number");
            PassBurstmodeDataItemObject(dataItemBrstMd2, "compat_burst_cmd_1");
            PassBurstmodeDataItemObject(dataItemBrstMd3, "compat_burst_cmd_2");
        }
        /// <summary>
        /// pass the burst mode Data Item object
        /// </summary>
        /// <param name="burstMode"></param>
        /// <param name="parameter"></param>
        private void PassBurstmodeDataItemObject(DataItem burstMode, string parameter)
        {
            if ((null == burstMode) || (null == burstMode.Value))
            {
                return;
            }
            // 7300 and 800D edit view burst mode selections are not matching view mode.
            bool boolburstmode = Convert.ToBoolean(Convert.ToByte(burstMode.Value.ToString()));
            DisplayBurstCommandVariable(boolburstmode, parameter);
        }

        /// <summary>
        /// This is for displaying burst command variable according to the burstmode condition
        /// </summary>
        /// <param name="status"></param>
        private void DisplayBurstCommandVariable(bool status, string parameter)
        {
            _DeviceWidget.ShowOrHideItems(status, new string[] { parameter });
        }
        #endregion
        #endregion
    }
}
