using System;
using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    [WidgetMediator("AO0B294F93314BA09D49CF96205F192F6")]
    public class NOCDDOilMediator : WidgetMediatorBase
    {
        #region Constructors And Destructors

        public NOCDDOilMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region IWidgetMediator Members

        /// <summary>
        /// Each subscribed item shows up in the collection that Customize reads, so an item missing
        /// here falls back to Customize's default for it.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnableWellTestMode")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier(WellNo)));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("WellCfgIndex")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("DensityOperationComplete")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("EnablePressureCompForDensityCalculations")));
            _DeviceWidget.SubscribeItem(new Item(new ItemIdentifier("NOCState")));
        }


        /// <summary>
        /// Occurs after reading all subscribed items from the device.
        /// Widget can use this method to display actual device/process 
        /// values read from the device, to provide notification or alert, 
        /// to log events, etc.
        /// </summary>        
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // do the customization at boot.
            Customize(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
        }

        /// <summary>
        /// Occurs after reading all subscribed items from the device.
        /// Widget can use this method to prepare the user input or enable
        /// and disabled certain button, controls.
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
           
            // These values are read fresh from the device on every read cycle, not taken from the
            // subscription snapshot, so visibility follows the device's current setting.
            var enablePressureComp = Device.ReadValue<bool>("EnablePressureCompForDensityCalculations");
            var enableWaterCutForOilAndWaterDensityCalc = Device.ReadValue<bool>("EnableExtWaterCutForOilOrWaterCalc");

            var button1 = _DeviceWidget.GetControl("CalculateAvgWaterCutAtRef");
            var button2 = _DeviceWidget.GetControl("SaveMeasuredDensityAtRef");
            var button3 = _DeviceWidget.GetControl("SaveCalculatedOilDensity");
            var button4 = _DeviceWidget.GetControl("CancelCurrentWaterCut");
            var button5 = _DeviceWidget.GetControl("CancelCurrentOilDensity");
            var button6 = _DeviceWidget.GetControl("DensityAveragingFinished");

            // The averaging finished button is shown on every read cycle only once a measurement
            // is complete and averaging has been seen as done; otherwise it is hidden.
            if (_isAveragingDone && Device.ReadValue<bool>("DensityOperationComplete"))
            {
                _DeviceWidget.ShowControl(button6);
            }
            else
            {
                _DeviceWidget.HideControl(button6);
            }

            if (enablePressureComp)
            {
                _DeviceWidget.ShowItem("DensityDetMeasuredReferencePressure");
            }
            else
            {
                _DeviceWidget.HideItem("DensityDetMeasuredReferencePressure");
            }

            // Messenger and LiquidMessenger models get the fuller button layout in
            // ShowOrHideControls; all other models only hide buttons here and never show them
            // again in this method.
            if (Device.Identity.DeviceTypeCode == DeviceCode.Messenger ||
                Device.Identity.DeviceTypeCode == DeviceCode.LiquidMessenger) 
            {
                ShowOrHideControls(enableWaterCutForOilAndWaterDensityCalc);
            }
            else if (enableWaterCutForOilAndWaterDensityCalc)
            {

                _DeviceWidget.ShowItem("DensityDetMeasuredWaterCut");
                _DeviceWidget.HideItem("WaterCutPercentageUsedInDensityDet");
                _DeviceWidget.HideControl(button1);
                _DeviceWidget.HideControl(button3);
                _DeviceWidget.HideControl(button4);
            }
            else
            {
                _DeviceWidget.HideItem("DensityDetMeasuredWaterCut");
                _DeviceWidget.ShowItem("WaterCutPercentageUsedInDensityDet");
                _DeviceWidget.HideControl(button2);
                _DeviceWidget.HideControl(button5);
            }
        }

        /// <summary>
        /// Occurs when widget user changes any of the values associated with any
        /// one of the device data items shown in the widget. After which, widget
        /// enters into a "tentative" mode. Widget should not commit this 
        /// changed value until the WidgetUI user has indicated so by pressing
        /// a commit/ok button e.g. Widget should perform validation and display
        /// any validation issues, if needed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }


        #endregion

        #region Private Members

        /// <summary>
        /// Runs once after subscribing. Items missing from the collection keep their defaults: well
        /// test mode off, both well indexes at -1, and deviceState at 1.
        /// </summary>
        private void Customize(ItemValueResultCollection itemValueResultCollection)
        {
            bool isWellTestModeEnabled = false;
          
            bool isMeasurementComplete = false;
          
            bool isAveragingComplete = false;
            int _WellCfgIndex = -1;
            int selWellCfgIndex = -1;
            int deviceState = 1;
            // read values from the widget item value collection (originDeviceDataSet).
            if (itemValueResultCollection != null)
            {
                if (itemValueResultCollection.Contains("EnableWellTestMode"))
                {
                    isWellTestModeEnabled = Convert.ToBoolean(itemValueResultCollection["EnableWellTestMode"].Value);
                }

                if (itemValueResultCollection.Contains(WellNo))
                {
                    _WellCfgIndex = Convert.ToInt32(itemValueResultCollection[WellNo].Value);
                }

                if (itemValueResultCollection.Contains("WellCfgIndex"))
                {
                    selWellCfgIndex = Convert.ToInt32(itemValueResultCollection["WellCfgIndex"].Value);
                }

                if (itemValueResultCollection.Contains("DensityOperationComplete"))
                {
                    isMeasurementComplete = Convert.ToBoolean(itemValueResultCollection["DensityOperationComplete"].Value);
                }

                if (itemValueResultCollection.Contains("EnablePressureCompForDensityCalculations"))
                {
                    Convert.ToBoolean(itemValueResultCollection["EnablePressureCompForDensityCalculations"].Value);
                }

                if (itemValueResultCollection.Contains("NOCState"))
                {
                    deviceState = Convert.ToInt32(itemValueResultCollection["NOCState"].Value);
                }
            }

            var isWellNumberSelected = isWellTestModeEnabled && !isAveragingComplete;
            // This overwrites the value from the line above, so only measurement complete together
            // with averaging seen as done enables the two buttons. The device state is checked here
            // too, because _isAveragingDone is updated further down.
            isWellNumberSelected = isMeasurementComplete && (_isAveragingDone || deviceState == (int)NOCState.AveragingComplete);
            EnableDisableButton("SaveAvgDensAndTemp", isWellNumberSelected);
            EnableDisableButton("CancelCurrentDenAndTemp", isWellNumberSelected);
            var button = _DeviceWidget.GetControl("DensityAveragingFinished");

            if (deviceState == (int)NOCState.AveragingComplete)
            {
                isAveragingComplete = true;
            }
            // _isAveragingDone is only ever set to true and never cleared, so once averaging
            // completes, later calls treat it as done.
            if (isAveragingComplete)
            {
                _isAveragingDone = true;
                _DeviceWidget.PublishState("StartOil");
            }
            else
            {
                _DeviceWidget.PublishState("StopOil");
            }

            // The well number can be edited only in well test mode and only while averaging is not
            // complete, so the well cannot change during averaging.
            var isWellTestEnabled = (isWellTestModeEnabled && !isAveragingComplete);
            _DeviceWidget.EnableOrDisableItems(isWellTestEnabled, WellNo);

            if (isMeasurementComplete && _isAveragingDone)
            {
                _DeviceWidget.ShowControl(button);
            }
            var temporaryGasStation = _DeviceWidget.GetItem(WellNo) as EnumDataItem;
            var noneEnum = new EnumItem("0", 0) { Text = "0" };

            if (temporaryGasStation == null)
            {
                return;
            }
          
            // A well number of 0 means no well is selected. The "0" choice is added so the combo
            // box can show it. In well test mode that choice is removed again and well 1 is
            // picked, which forces a real well.
            if (_WellCfgIndex == 0)
            {
                if (!temporaryGasStation.Enumeration.Contains(noneEnum))
                {
                    temporaryGasStation.Enumeration.Add(noneEnum);
                }

                if (isWellTestModeEnabled)
                {
                    temporaryGasStation.Enumeration.Remove(noneEnum);
                    temporaryGasStation.SetUserValue(1);
                    _WellCfgIndex = 1;
                    _DeviceWidget.ClearHotItem(WellNo);
                }
                else
                {
                    temporaryGasStation.SetUserValue(0);
                    temporaryGasStation.Refresh();
                    _DeviceWidget.ClearHotItem(WellNo);
                }
            }

            // Writes the displayed well number to WellCfgIndex only when the two differ, which
            // avoids a device write on every subscription. For example, WellNo 3 with WellCfgIndex
            // 2 writes 3. When the well number was 0 in well test mode, the 1 chosen above is
            // written.
            if (isWellTestModeEnabled && _WellCfgIndex != selWellCfgIndex)
            {
                Device.Write("WellCfgIndex", _WellCfgIndex);
            }
        }

        /// <summary>
        /// Layout for Messenger models. When the water cut comes from an external source, the
        /// measured water cut field and its save buttons are shown; otherwise the water cut used
        /// field and the calculate buttons are shown. Each button is explicitly shown or hidden in
        /// both branches.
        /// </summary>
        private void ShowOrHideControls(bool isWaterCutEnabled)
        {
            var button1 = _DeviceWidget.GetControl("CalculateAvgWaterCutAtRef");
            var button2 = _DeviceWidget.GetControl("SaveAvgMeasuredWaterCut");
            var button3 = _DeviceWidget.GetControl("SaveAvgDensAndTemp");
            var button4 = _DeviceWidget.GetControl("SaveMeasuredDensityAtRef");
            var button5 = _DeviceWidget.GetControl("SaveCalculatedOilDensity");
            if (isWaterCutEnabled)
            {
                _DeviceWidget.ShowItem("DensityDetMeasuredWaterCut");
                _DeviceWidget.HideItem("WaterCutPercentageUsedInDensityDet");
                _DeviceWidget.HideControl(button3);
                _DeviceWidget.ShowControl(button2);
                _DeviceWidget.HideControl(button1);
                _DeviceWidget.HideControl(button5);
                _DeviceWidget.ShowControl(button4);
            }
            else
            {
                _DeviceWidget.HideItem("DensityDetMeasuredWaterCut");
                _DeviceWidget.ShowItem("WaterCutPercentageUsedInDensityDet");
                _DeviceWidget.ShowControl(button3);
                _DeviceWidget.HideControl(button2);
                _DeviceWidget.ShowControl(button1);
                _DeviceWidget.ShowControl(button5);
                _DeviceWidget.HideControl(button4);
            }
        }

        private void EnableDisableButton(string dataItem, bool enable)
        {
            _DeviceWidget.SetControlState(dataItem, enable);
        }

        #endregion

        #region Private Fields

        public const string WellNo = "WellNumberForDensityDetermination";

        private bool _isAveragingDone;

        # endregion

        #region ItemChangedMediator Members

        /// <summary>
        /// Occurs when a device position value changes since last poll.
        /// Widget can access the item from the eventArg.ItemValueResultCollection collection.
        /// Use Item.ItemValueResult.Value to get the changed value and into
        /// which measurement unit the value belongs to.
        /// Use Item.GetDisplayString() to get the changed value, formatted using
        /// selected measurement unit and display format.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Applies the same layout as BeforeReadItems whenever a polled value changes. For
            // other models this branch also shows the buttons again, so toggling the water cut
            // source restores them.
            base.DeviceValueChanged(sender, eventArgs);
            var isWaterCutEnabled = Device.ReadValue<bool>("EnableExtWaterCutForOilOrWaterCalc");
            
            var button1 = _DeviceWidget.GetControl("CalculateAvgWaterCutAtRef");
            _DeviceWidget.GetControl("SaveAvgMeasuredWaterCut");
            _DeviceWidget.GetControl("SaveAvgDensAndTemp");
            var button4 = _DeviceWidget.GetControl("SaveMeasuredDensityAtRef");
            var button5 = _DeviceWidget.GetControl("SaveCalculatedOilDensity");
            var button6 = _DeviceWidget.GetControl("CancelCurrentWaterCut");
            var button7 = _DeviceWidget.GetControl("CancelCurrentOilDensity");
            if (Device.Identity.DeviceTypeCode == DeviceCode.Messenger ||
                Device.Identity.DeviceTypeCode == DeviceCode.LiquidMessenger)
            {
                ShowOrHideControls(isWaterCutEnabled);
            }
            else if (isWaterCutEnabled)
            {

                _DeviceWidget.ShowItem("DensityDetMeasuredWaterCut");
                _DeviceWidget.HideItem("WaterCutPercentageUsedInDensityDet");
                _DeviceWidget.HideControl(button1);
                _DeviceWidget.HideControl(button5);
                _DeviceWidget.HideControl(button6);
                _DeviceWidget.ShowControl(button4);
                _DeviceWidget.ShowControl(button7);
            }
            else
            {
                _DeviceWidget.HideItem("DensityDetMeasuredWaterCut");
                _DeviceWidget.ShowItem("WaterCutPercentageUsedInDensityDet");
                _DeviceWidget.ShowControl(button1);
                _DeviceWidget.ShowControl(button5);
                _DeviceWidget.ShowControl(button6);
                _DeviceWidget.HideControl(button4);
                _DeviceWidget.HideControl(button7);
                // CancelCurrentWaterCut is enabled as well as shown when the water cut is not
                // taken from an external source.
                EnableDisableButton("CancelCurrentWaterCut", true);
            }

        }
        #endregion

    }
}
