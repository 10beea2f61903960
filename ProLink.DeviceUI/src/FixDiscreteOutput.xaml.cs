/*
 * Manages a widget that fixes and releases up to three discrete outputs on a connected device. On
 * subscription, and again after each subscribe, it uses the device type code and the Gen5 flag to
 * pick which visibility routines run. Those routines read the output channel type assignments and
 * show or hide each output's group, status control and UnFix button. A user edit to FixOutputTo1,
 * FixOutputTo2 or FixOutputTo3 flows through FixDOOutput to DOFixUnfix, which calls the
 * FixDiscreteOutput helper with an output index of 0 to 2 and a fix code of 0 or 1. DOFixUnfix
 * copies a successful result into the matching PresentOutput item, and in simulation
 * PublishUpdateErrorInfo also writes status values back to the device. Activating or closing the
 * widget releases all three outputs through UnFix, which needs a helper built from Device
 * beforehand.
 */
using System;
using ProLink.Core;
using DeviceTypeCode = ProLink.Controls.DeviceTypeCode;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.MessageBox;
using NLog;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Represents the FixDiscreteOutput widget UI mediator. 
    /// </summary>
    public class FixDiscreteOutputMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Helper that carries out the fix and unfix calls. A new one is built from Device in
        /// InitializeSubscription, BeforeReadItems, UserValueChanged and the ETypeMeter branch of
        /// AfterSubscribe, so each of those paths works with a helper for the current Device. UnFix
        /// does nothing while this is still null.
        /// </summary>
        private FixDiscreteOutput _fixDiscreteOutput;
        /// <summary>
        /// Class logger. Every catch block in this class writes only the exception message here and
        /// does not rethrow.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// String form of the widget's FixOutputTo1 value. FixDOOutput sets it after each change to
        /// that item, and the two fields below do the same for outputs 2 and 3. It stays empty
        /// until the first such change.
        /// </summary>
        public string DO1selectedItem = string.Empty;

        ///<summary>
        /// To store the user selected value
        ///</summary>
        public string DO2selectedItem = string.Empty;

        ///<summary>
        /// To store the user selected value
        ///</summary>
        public string DO3selectedItem = string.Empty;

        /// <summary>
        /// Initializes a new instance of the <see cref="FixDiscreteOutputMediator"/> class.
        /// </summary>
        ///<param name="name">The name</param>
        /// <param name="dataConfiguration">The device for which the widget is being instantiated.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public FixDiscreteOutputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// Initiates a subscription to the metered data topic, if any.
        /// </summary>
        public override void InitializeSubscription()
        {
            // The base subscription setup runs first, and only then are the helper and the
            // controls set up.
            base.InitializeSubscription();
            try
            {
                // Built here so that UnFix, which skips all work while the helper is null, has an
                // instance once a subscription exists.
                _fixDiscreteOutput = new FixDiscreteOutput(Device);
                // This first branch is for any device that is not ETypeMeter, not Gen5, not
                // Mass6000, not PFPPulseTransmitter, not PulseTransmitterGen4 and not
                // LPSPulseDensityMeter. Those devices use the single-channel checks: channel B
                // decides DO1 and channel C decides DO2. Nothing is adjusted for DO3 in this
                // branch.
                if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.ETypeMeter && !Device.IsGen5Device && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000 &&
                    Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PFPPulseTransmitter && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PulseTransmitterGen4 &&
                    Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.LPSPulseDensityMeter)
                {
                    // DO1 is done before DO2. Each routine catches and logs its own errors, so a
                    // failure in one does not stop the other.
                    EnableOrDisableDO1Fields();
                    EnableOrDisableDO2Fields();
                }
                else if (Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.PulseTransmitterGen4)
                {
                    // PulseTransmitterGen4 gets only its DO1 visibility adjusted. DO2 and DO3 are
                    // left as they are.
                    EnableOrDisableGen5DO1Fields();
                }
                else if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.ETypeMeter)
                {
                    // Gen5 devices, Mass6000, PFPPulseTransmitter and LPSPulseDensityMeter reach
                    // this branch. ETypeMeter fails this test, so this method changes no
                    // visibility for it. The DO2 routine acts only for a few device codes, so for
                    // the others only DO1 and DO3 may change.
                    EnableOrDisableGen5DO1Fields();
                    EnableOrDisableGen5DO2Fields();
                    EnableOrDisableGen5DO3Fields();
                }
                // Resets all three selectors to -1 and all three PresentOutput flags to false,
                // whatever the device type. FixDOOutput treats -1 as no selection: it clears the
                // item's IsHot flag and makes no device call.
                _DeviceWidget.SetValue("FixOutputTo1", -1);
                _DeviceWidget.SetValue("PresentOutput1", false);
                _DeviceWidget.SetValue("FixOutputTo2", -1);
                _DeviceWidget.SetValue("PresentOutput2", false);
                _DeviceWidget.SetValue("FixOutputTo3", -1);
                _DeviceWidget.SetValue("PresentOutput3", false);
            }
            catch (Exception ex)
            {
                // If an exception is thrown before the resets above, it is logged here and the
                // reset steps are skipped.
                log.Error(ex.Message);
            }

        }

        /// <summary>
        /// Actions performed while widget activate
        /// </summary>
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            // Releases all three outputs every time the widget is activated, provided a helper
            // already exists.
            UnFix();
        }

        /// <summary>
        /// Initializes objects before read DataItems
        /// </summary>
        /// <param name="itemsToReadCollection"></param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Builds a fresh helper from Device before each read. Later fix and unfix calls then
            // use the Device as it stands at read time.
            _fixDiscreteOutput = new FixDiscreteOutput(Device);
        }

        /// <summary>
        /// Handles the AfterSubscribe event.  
        /// </summary>
        /// <param name="sender">The object raised the event.</param>
        /// <param name="eventArgs">The subscription status event args.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Uses the same device dispatch as InitializeSubscription, except that ETypeMeter gets
            // a branch of its own here instead of being skipped.
            if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.ETypeMeter && !Device.IsGen5Device && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000 &&
                Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PFPPulseTransmitter && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PulseTransmitterGen4 &&
                Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.LPSPulseDensityMeter)
            {
                // Re-evaluates DO1 and DO2 visibility after each subscribe, so a changed channel
                // assignment is reflected in the UI.
                EnableOrDisableDO1Fields();
                EnableOrDisableDO2Fields();
            }
            else if (Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.ETypeMeter)
            {
                // For ETypeMeter, and only when DiscreteBatchBatching reads false, every bound
                // item is replayed through FixDOOutput. Any FixOutputTo item whose value is not -1
                // is therefore sent on to DOFixUnfix. While a batch is running, the replay is
                // skipped entirely.
                if (!Device.ReadValue<bool>("DiscreteBatchBatching"))
                {
                    DeviceWidget deviceView = sender as DeviceWidget;
                    // A new helper is built before the replay, so every replayed fix uses the
                    // current Device.
                    _fixDiscreteOutput = new FixDiscreteOutput(Device);

                    // The items come from the sender's bindable collection. Items whose names are
                    // not FixOutputTo1, FixOutputTo2, FixOutputTo3 or PresentOutput1 pass through
                    // FixDOOutput without any effect.
                    foreach (IDataItem dataItem in deviceView.BindableItemCollection)
                    {
                        DataItem changedItem = dataItem as DataItem;
                        FixDOOutput(changedItem);
                    }
                }
            }
            else if (Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.PulseTransmitterGen4)
            {
                // Same handling as in InitializeSubscription: only DO1 is adjusted for
                // PulseTransmitterGen4.
                EnableOrDisableGen5DO1Fields();
            }
            else
            {
                // Reached by Gen5 devices, Mass6000, PFPPulseTransmitter and LPSPulseDensityMeter.
                EnableOrDisableGen5DO1Fields();
                EnableOrDisableGen5DO2Fields();
                EnableOrDisableGen5DO3Fields();
            }
        }

        /// <summary>
        /// Performs actions before close widget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            // Closing the widget releases all three outputs in the same way as activation does.
            UnFix();
        }

        /// <summary>
        /// Event fires when user updates the value of any DataItem
        /// </summary>
        /// <param name="sender">The source of Event</param>
        /// <param name="eventArgs">The DataItem</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // A helper is built for each user change before the item is handled. Only the names
            // checked in FixDOOutput lead to any action.
            _fixDiscreteOutput = new FixDiscreteOutput(Device);
            DataItem changedItem = eventArgs.Item;
            FixDOOutput(changedItem);
        }

        /// <summary>
        /// FixDOOutput
        /// </summary>
        /// <param name="dataItem">dataItem</param>
        private void FixDOOutput(DataItem dataItem)
        {
            // The name checks are independent and at most one matches. A value of -1 clears IsHot
            // without a device call. Any other value goes to DOFixUnfix with index 0 for output 1.
            // Example: choosing 1 on FixOutputTo1 leads to DOFixUnfix(item, 0),
            // Convert.ToBoolean(1) is true, and FixUnfixDO(0, 1, ...) is called.
            if (dataItem.Name == "FixOutputTo1")
            {
                // The widget's own item is looked up by name. It is the one whose IsHot is cleared
                // and whose value is recorded, while the value that is tested comes from the
                // passed item.
                DataItem DataItemDO1 = _DeviceWidget.GetItem("FixOutputTo1");
                if (Convert.ToInt32(dataItem.Value) == -1)
                {
                    DataItemDO1.IsHot = false;
                }
                else
                {
                    DOFixUnfix(dataItem, 0);
                }
                // Records the selection after the fix attempt, whether that attempt succeeded or
                // not.
                DO1selectedItem = DataItemDO1.Value.ToString();
            }

            if (dataItem.Name == "FixOutputTo2")
            {
                // Output 2 follows the same pattern as output 1, with index 1.
                DataItem DataItemDO2 = _DeviceWidget.GetItem("FixOutputTo2");
                if (Convert.ToInt32(dataItem.Value) == -1)
                {
                    DataItemDO2.IsHot = false;

                }
                else
                {
                    // Index 1 selects the second discrete output in the helper call.
                    DOFixUnfix(dataItem, 1);
                }
                DO2selectedItem = DataItemDO2.Value.ToString();
            }

            if (dataItem.Name == "FixOutputTo3")
            {
                // Output 3 follows the same pattern, with index 2.
                DataItem DataItemDO3 = _DeviceWidget.GetItem("FixOutputTo3");
                if (Convert.ToInt32(dataItem.Value) == -1)
                {
                    DataItemDO3.IsHot = false;

                }
                else
                {
                    // Index 2 selects the third discrete output in the helper call.
                    DOFixUnfix(dataItem, 2);
                }
                DO3selectedItem = DataItemDO3.Value.ToString();
            }

            // Any reported change to PresentOutput1 is answered by writing false back to it.
            if (dataItem.Name == "PresentOutput1")
            {
                _DeviceWidget.SetValue("PresentOutput1", false);
            }
        }

        /// <summary>
        /// Performs fix unfix operation for Discrete outputs
        /// </summary>
        /// <param name="dataItem">dataItem</param>
        /// <param name="DOValue">DOValue</param>
        private void DOFixUnfix(DataItem dataItem, int DOValue)
        {

            // On an ETypeMeter that is neither simulated nor offline, a running batch blocks the
            // request. The user gets an informational message, nothing is written, and the item's
            // IsHot flag is left unchanged. DiscreteBatchBatching is read first, for every device
            // type.
            if (Device.ReadValue<bool>("DiscreteBatchBatching") && Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.ETypeMeter &&
                   !Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
                ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("BatchCurrrentlyInProgress"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information);
            }
            else
            {
                // Stays empty unless the helper sets it. When dataItem is null, the method returns
                // without doing anything.
                string errorInfo = string.Empty;
                if (dataItem != null)
                {
                    // Convert.ToBoolean maps 0 to unfix and any other number to fix. The second
                    // argument to FixUnfixDO is 0 for unfix and 1 for fix. The first argument is
                    // the output index passed in from FixDOOutput.
                    if (!Convert.ToBoolean(dataItem.Value)) // Unfix
                    {
                        bool isUnFixed = _fixDiscreteOutput.FixUnfixDO(DOValue, 0, out errorInfo);
                        // On success, PresentOutputN is set to the item's boolean value: false
                        // after an unfix and true after a fix. On failure, PresentOutputN is not
                        // changed.
                        this.UpdatePresentOutput(dataItem, isUnFixed);
                        if (isUnFixed)
                        {
                            // IsHot is cleared only when the helper reports success. On failure it
                            // keeps its current value.
                            dataItem.IsHot = false;
                        }
                    }
                    else if (Convert.ToBoolean(dataItem.Value)) // Fix
                    {
                        // Same steps as the unfix branch, but with fix code 1.
                        bool isFixed = _fixDiscreteOutput.FixUnfixDO(DOValue, 1, out errorInfo);
                        this.UpdatePresentOutput(dataItem, isFixed);
                        if (isFixed)
                        {
                            dataItem.IsHot = false;
                        }
                    }
                    // Any non-empty text from the helper is forwarded. PublishUpdateErrorInfo
                    // treats exactly "Sucess" as success and any other text as failure.
                    if (!string.IsNullOrEmpty(errorInfo))
                    {
                        this.PublishUpdateErrorInfo(errorInfo, dataItem);
                    }
                }
            }
        }

        ///<summary>
        /// To Update Fix details based on parametre
        ///</summary>
        ///<param name="dataItem">dataItem</param>
        ///<param name="isFix">status parametre</param>
        private void UpdatePresentOutput(DataItem dataItem, bool isFix)
        {
            // Only a successful result changes anything. Item names other than the three
            // FixOutputTo items fall through the switch untouched.
            if (isFix)
            {
                switch (dataItem.Name)
                {
                    case "FixOutputTo1":
                        // Uses the item's own value converted to a boolean. Example: a successful
                        // fix with a value of 1 writes true to PresentOutput1.
                        _DeviceWidget.SetValue("PresentOutput1", Convert.ToBoolean(dataItem.Value));
                        break;
                    case "FixOutputTo2":
                        _DeviceWidget.SetValue("PresentOutput2", Convert.ToBoolean(dataItem.Value));
                        break;
                    case "FixOutputTo3":
                        _DeviceWidget.SetValue("PresentOutput3", Convert.ToBoolean(dataItem.Value));
                        break;
                }
            }
        }

        ///<summary>
        /// To Enable Or Disable DO1 Fields according to device condition
        ///</summary>
        private void EnableOrDisableDO1Fields()
        {
            try
            {
                // DO1 visibility depends on the type assignment string of channel B.
                string outPutBAssignment = Device.ReadValue<string>("OutputChannelBTypeAssignment");

                // A null or blank assignment changes nothing, so the group keeps whatever
                // visibility it had before.
                if (!string.IsNullOrWhiteSpace(outPutBAssignment))
                {
                    // Controls are looked up by name. A missing control, or one that is not an
                    // IProLinkStatusControl, gives null and is skipped below.
                    var d01UnFixBtn = _DeviceWidget.GetControl("UnFixDO1");
                    var d01FixedStatusControl = _DeviceWidget.GetControl("2_D01Fixed") as IProLinkStatusControl;

                    // Shows DO1 when channel B's assignment equals "4", or always when the device
                    // is LegacyFPT, as long as the assignment is not blank. In every other case
                    // the group, status control and button are hidden together.
                    if (outPutBAssignment.ToString() == "4" || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.LegacyFPT)
                    {
                        if (d01FixedStatusControl != null)
                        {
                            d01FixedStatusControl.Visible = true;
                        }
                        if (d01UnFixBtn != null)
                        {
                            d01UnFixBtn.Visible = true;
                        }
                        // Shows the group after the individual controls, so all three end up
                        // visible.
                        _DeviceWidget.ShowGroup("DiscreteOutput1");
                    }
                    else
                    {
                        if (d01FixedStatusControl != null)
                        {
                            d01FixedStatusControl.Visible = false;
                        }
                        if (d01UnFixBtn != null)
                        {
                            d01UnFixBtn.Visible = false;
                        }
                        // Hides the group together with its status control and button.
                        this._DeviceWidget.HideGroup("DiscreteOutput1");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        ///<summary>
        /// To Enable Or Disable DO2 Fields according to device condition
        ///</summary>
        private void EnableOrDisableDO2Fields()
        {
            try
            {
                // DO2 visibility depends on the type assignment string of channel C.
                string outPutCAssignment = Device.ReadValue<string>("OutputChannelCTypeAssignment");

                if (!string.IsNullOrWhiteSpace(outPutCAssignment))
                {
                    var d02UnFixBtn = _DeviceWidget.GetControl("UnFixDO2");
                    // Which status control is used depends on the device code, so the variable is
                    // chosen in the branch below.
                    IProLinkStatusControl d02FixedStatusControl = null;

                    // RFT9739ENTF, RFT9739TC3, RFT9739TC4, RFT9739TC5, RFT9739TC6 and FPT use
                    // Register5588Bit7 as the status control. All other devices use 3_D02Fixed.
                    if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3 &&
                        Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC4 && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC5 &&
                        Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC6 && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.FPT)
                    {
                        d02FixedStatusControl = _DeviceWidget.GetControl("3_D02Fixed") as IProLinkStatusControl;
                    }
                    else
                    {
                        d02FixedStatusControl = _DeviceWidget.GetControl("Register5588Bit7") as IProLinkStatusControl;
                    }
                    // Shows DO2 only when channel C's assignment equals "4". There is no
                    // device-type exception here, unlike DO1.
                    if (outPutCAssignment.ToString() == "4")
                    {
                        if (d02FixedStatusControl != null)
                        {
                            d02FixedStatusControl.Visible = true;
                        }
                        if (d02UnFixBtn != null)
                        {
                            d02UnFixBtn.Visible = true;
                        }
                        _DeviceWidget.ShowGroup("DiscreteOutput2");
                    }
                    else
                    {
                        if (d02FixedStatusControl != null)
                        {
                            d02FixedStatusControl.Visible = false;
                        }
                        if (d02UnFixBtn != null)
                        {
                            d02UnFixBtn.Visible = false;
                        }
                        this._DeviceWidget.HideGroup("DiscreteOutput2");
                    }
                }
                else
                {
                    // Unlike DO1, a blank channel C assignment hides the DO2 group. The status
                    // control and button keep their current visibility in that case.
                    _DeviceWidget.HideGroup("DiscreteOutput2");
                }
            }
            catch (Exception ex)
            {
                // Logged only. Visibility changes made before the exception are kept.
                log.Error(ex.Message);
            }
        }

        ///<summary>
        /// To Enable Or Disable DO1 Fields according to device condition
        ///</summary>
        private void EnableOrDisableGen5DO1Fields()
        {
            try
            {
                // Gen5-style DO1 depends on three channels, B, C and D, and all three must be
                // non-blank for anything to change.
                string outPutBAssignment = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                string outPutCAssignment = Device.ReadValue<string>("OutputChannelCTypeAssignment");
                string outPutDAssignment = Device.ReadValue<string>("OutputChannelDTypeAssignment");

                if (!string.IsNullOrWhiteSpace(outPutBAssignment) && !string.IsNullOrWhiteSpace(outPutCAssignment) &&
                    !string.IsNullOrWhiteSpace(outPutDAssignment))
                {
                    var d01UnFixBtn = _DeviceWidget.GetControl("UnFixDO1");
                    // Gen5-style devices use Register5588Bit6 as the DO1 status control, not
                    // 2_D01Fixed.
                    var d01FixedStatusControl = _DeviceWidget.GetControl("Register5588Bit6") as IProLinkStatusControl;

                    // Any one channel assigned "4" is enough to show DO1. Example: B = "0", C =
                    // "4", D = "0" shows the group.
                    if (outPutBAssignment.ToString() == "4" || outPutCAssignment.ToString() == "4" || outPutDAssignment.ToString() == "4")
                    {
                        if (d01FixedStatusControl != null)
                        {
                            d01FixedStatusControl.Visible = true;
                        }
                        if (d01UnFixBtn != null)
                        {
                            d01UnFixBtn.Visible = true;
                        }
                        // Shows the group last, after its controls.
                        _DeviceWidget.ShowGroup("DiscreteOutput1");
                    }
                    else
                    {
                        if (d01FixedStatusControl != null)
                        {
                            d01FixedStatusControl.Visible = false;
                        }
                        if (d01UnFixBtn != null)
                        {
                            d01UnFixBtn.Visible = false;
                        }
                        // Hides the group together with its status control and button.
                        this._DeviceWidget.HideGroup("DiscreteOutput1");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        ///<summary>
        /// To Enable Or Disable DO2 Fields according to device condition
        ///</summary>
        private void EnableOrDisableGen5DO2Fields()
        {
            try
            {
                // Gen5-style DO2 reads all four channels, A to D, and does nothing if any of them
                // is blank.
                string outPutAAssignment = Device.ReadValue<string>("OutputChannelATypeAssignment");
                string outPutBAssignment = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                string outPutCAssignment = Device.ReadValue<string>("OutputChannelCTypeAssignment");
                string outPutDAssignment = Device.ReadValue<string>("OutputChannelDTypeAssignment");

                if (!string.IsNullOrWhiteSpace(outPutBAssignment) && !string.IsNullOrWhiteSpace(outPutCAssignment) &&
                    !string.IsNullOrWhiteSpace(outPutDAssignment) && !string.IsNullOrWhiteSpace(outPutAAssignment))
                {
                    // Only Mass6000, RFT9739ENTF and RFT9739TC3 have their DO2 visibility changed
                    // here. For every other device code, DO2 is left as it was.
                    if (Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.Mass6000 || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739ENTF ||
                        Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739TC3)
                    {
                        var d02UnFixBtn = _DeviceWidget.GetControl("UnFixDO2");
                        // Register5588Bit7 is the DO2 status control for these device codes.
                        var d02FixedStatusControl = _DeviceWidget.GetControl("Register5588Bit7") as IProLinkStatusControl;

                        // DO - B, C, D & A Assignment
                        if (outPutBAssignment.ToString() == "11" || outPutCAssignment.ToString() == "11" || outPutDAssignment.ToString() == "11" ||
                            outPutAAssignment.ToString() == "11")
                        {
                            // Even with a channel assigned "11", DO2 stays hidden while the NOC
                            // feature is enabled. It is shown only when NOC is off.
                            if (!Device.IsFeatureEnabled("NOC"))
                            {
                                if (d02FixedStatusControl != null)
                                {
                                    d02FixedStatusControl.Visible = true;
                                }
                                if (d02UnFixBtn != null)
                                {
                                    d02UnFixBtn.Visible = true;
                                }
                                // Shows the group last, after its controls.
                                _DeviceWidget.ShowGroup("DiscreteOutput2");
                            }
                            else
                            {
                                if (d02FixedStatusControl != null)
                                {
                                    d02FixedStatusControl.Visible = false;
                                }
                                if (d02UnFixBtn != null)
                                {
                                    d02UnFixBtn.Visible = false;
                                }
                                this._DeviceWidget.HideGroup("DiscreteOutput2");
                            }
                        }
                        else
                        {
                            // No channel is assigned "11", so DO2 is hidden.
                            if (d02FixedStatusControl != null)
                            {
                                d02FixedStatusControl.Visible = false;
                            }
                            if (d02UnFixBtn != null)
                            {
                                d02UnFixBtn.Visible = false;
                            }
                            this._DeviceWidget.HideGroup("DiscreteOutput2");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        ///<summary>
        /// To Enable Or Disable DO3 Fields according to device condition
        ///</summary>
        private void EnableOrDisableGen5DO3Fields()
        {
            try
            {
                // Gen5-style DO3 depends on channels B, C and D, and all three must be non-blank.
                string outPutBAssignment = Device.ReadValue<string>("OutputChannelBTypeAssignment");
                string outPutCAssignment = Device.ReadValue<string>("OutputChannelCTypeAssignment");
                string outPutDAssignment = Device.ReadValue<string>("OutputChannelDTypeAssignment");

                if (!string.IsNullOrWhiteSpace(outPutBAssignment) && !string.IsNullOrWhiteSpace(outPutCAssignment) &&
                    !string.IsNullOrWhiteSpace(outPutDAssignment))
                {
                    var d03UnFixBtn = _DeviceWidget.GetControl("UnFixDO3");
                    // Register5589Bit1 is the DO3 status control.
                    var d03FixedStatusControl = _DeviceWidget.GetControl("Register5589Bit1") as IProLinkStatusControl;

                    // DO - B, C & D Assignment
                    if (outPutBAssignment.ToString() == "12" || outPutCAssignment.ToString() == "12" || outPutDAssignment.ToString() == "12")
                    {
                        // A channel assigned "12" shows DO3, unless the NOC feature is enabled, in
                        // which case it is hidden.
                        if (!Device.IsFeatureEnabled("NOC"))
                        {
                            if (d03FixedStatusControl != null)
                            {
                                d03FixedStatusControl.Visible = true;
                            }
                            if (d03UnFixBtn != null)
                            {
                                d03UnFixBtn.Visible = true;
                            }
                            // Shows the group last, after its controls.
                            _DeviceWidget.ShowGroup("DiscreteOutput3");
                        }
                        else
                        {
                            if (d03FixedStatusControl != null)
                            {
                                d03FixedStatusControl.Visible = false;
                            }
                            if (d03UnFixBtn != null)
                            {
                                d03UnFixBtn.Visible = false;
                            }
                            this._DeviceWidget.HideGroup("DiscreteOutput3");
                        }
                    }
                    else
                    {
                        // No channel is assigned "12", so DO3 is hidden.
                        if (d03FixedStatusControl != null)
                        {
                            d03FixedStatusControl.Visible = false;
                        }
                        if (d03UnFixBtn != null)
                        {
                            d03UnFixBtn.Visible = false;
                        }
                        this._DeviceWidget.HideGroup("DiscreteOutput3");
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }

        ///<summary>
        /// To Perform Unfix Operation
        ///</summary>
        private void UnFix()
        {
            // Reused as the out target of all three helper calls. Each call overwrites the text
            // from the previous one.
            string errorInfo = string.Empty;
            // Without a helper, nothing is released and nothing is published.
            if (_fixDiscreteOutput != null)
            {
                // Releases output index 0 by passing 255 as the second argument. Its result is not
                // used.
                _fixDiscreteOutput.FixUnfixDO(0, 255, out errorInfo);

                // For output 1, "Fail" is published only when the helper returned some text.
                if (!string.IsNullOrEmpty(errorInfo))
                {
                    DataItem dataItemFixOutputTo1 = _DeviceWidget.GetItem("FixOutputTo1");
                    if (dataItemFixOutputTo1 != null)
                    {
                        this.PublishUpdateErrorInfo("Fail", dataItemFixOutputTo1);
                    }
                }

                // After the second and third calls, "Fail" is published for the matching item
                // whenever that item exists. In simulation, that sets those outputs' fixed status
                // to false.
                _fixDiscreteOutput.FixUnfixDO(1, 255, out errorInfo);
                DataItem dataItemFixOutputTo2 = _DeviceWidget.GetItem("FixOutputTo2");
                if (dataItemFixOutputTo2 != null)
                {
                    this.PublishUpdateErrorInfo("Fail", dataItemFixOutputTo2);
                }

                _fixDiscreteOutput.FixUnfixDO(2, 255, out errorInfo);
                DataItem dataItemFixOutputTo3 = _DeviceWidget.GetItem("FixOutputTo3");
                if (dataItemFixOutputTo3 != null)
                {
                    this.PublishUpdateErrorInfo("Fail", dataItemFixOutputTo3);
                }

            }
        }


        ///<summary>
        /// To Publish status to Fix Or Unfix Button
        ///</summary>
        ///<param name="errorInfo">errorInfo</param>
        ///<param name="dataItem">dataItem</param>
        private void PublishUpdateErrorInfo(string errorInfo, DataItem dataItem)
        {
           // Groups the RFT9739 variants, FPT and PulseTransmitterGen4. This grouping is used only
           // for output 2.
           bool isPGT4 = false;
            isPGT4 = Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739ENTF || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739TC3 ||
                   Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739TC4 || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739TC5 ||
                   Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.RFT9739TC6 || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.FPT ||
                   Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.PulseTransmitterGen4 ;

            // Does nothing unless the text is non-blank, the item exists and the IsSimulation
            // feature is enabled. Outside simulation, this method changes nothing.
            if (!string.IsNullOrWhiteSpace(errorInfo) && dataItem != null)
            {
                if (Device.IsFeatureEnabled("IsSimulation"))
                {
                    // The item name selects the output. Names other than FixOutputTo1,
                    // FixOutputTo2 and FixOutputTo3 fall through without any effect.
                    switch (dataItem.Name)
                    {
                        case "FixOutputTo1":
                            IProLinkStatusControl statusCtrl;
                            // For output 1, RFT9739ENTF, RFT9739TC3, FPT, Mass6000,
                            // PFPPulseTransmitter, PulseTransmitterGen4 and LPSPulseDensityMeter
                            // use register-bit items. Every other device uses 2_D01Fixed and
                            // 4_DO1Status.
                            if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3 &&
                                Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.FPT && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000 &&
                                Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PFPPulseTransmitter && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PulseTransmitterGen4 &&
                                Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.LPSPulseDensityMeter)
                            {
                                statusCtrl = _DeviceWidget.GetControl("2_D01Fixed") as IProLinkStatusControl;
                            }
                            else
                            {
                                statusCtrl = _DeviceWidget.GetControl("Register5588Bit6") as IProLinkStatusControl;
                            }
                            // Only the exact text "Sucess" counts as success. "Fail", "FailtoFix"
                            // or any other text takes the false branch.
                            if (errorInfo == "Sucess")
                            {
                                if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3 &&
                                   Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.FPT && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000 &&
                                   Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PFPPulseTransmitter && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PulseTransmitterGen4 &&
                                    Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.LPSPulseDensityMeter)
                                {
                                    // Named items take boolean values. Both the fixed flag and the
                                    // status item are written before the control text is set.
                                    this.Device.Write("2_D01Fixed", true);
                                    this.Device.Write("4_DO1Status", true);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("True");
                                    }
                                }
                                else
                                {
                                    // Register-bit items take integers. Example: a simulated
                                    // Mass6000 with "Sucess" writes 1 to Register5588Bit6 and
                                    // Register5588Bit14, and the control shows "True".
                                    this.Device.Write("Register5588Bit6", 1);
                                    this.Device.Write("Register5588Bit14", 1);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("True");
                                    }
                                }

                            }
                            else
                            {
                                if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3 &&
                                   Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.FPT && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000 &&
                                   Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PFPPulseTransmitter && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.PulseTransmitterGen4 &&
                                    Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.LPSPulseDensityMeter)
                                {
                                    // Failure writes false to both named items and sets the
                                    // control text to "False".
                                    this.Device.Write("2_D01Fixed", false);
                                    this.Device.Write("4_DO1Status", false);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("False");
                                    }
                                }
                                else
                                {
                                    // Failure writes 0 to both register bits and sets the control
                                    // text to "False".
                                    this.Device.Write("Register5588Bit6", 0);
                                    this.Device.Write("Register5588Bit14", 0);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("False");
                                    }
                                }
                            }

                            break;

                        case "FixOutputTo2":
                            // PrecisionMeter and CTypeMeter use the single item PrecisionDO1Fixed
                            // for output 2. There is no separate status item for them.
                            if (Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.PrecisionMeter || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.CTypeMeter)
                            {
                                statusCtrl = _DeviceWidget.GetControl("PrecisionDO1Fixed") as IProLinkStatusControl;
                                if (errorInfo == "Sucess")
                                {
                                    this.Device.Write("PrecisionDO1Fixed", true);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("True");
                                    }
                                }
                                else
                                {
                                    this.Device.Write("PrecisionDO1Fixed", false);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("False");
                                    }
                                }
                            }
                            else
                            {
                                // For output 2, the isPGT4 devices and Mass6000 use
                                // Register5588Bit7 and Register5588Bit15. Others use 3_D02Fixed
                                // and 5_DO2Status. This differs from output 1: PFPPulseTransmitter
                                // and LPSPulseDensityMeter use the named items here, while
                                // RFT9739TC4 to TC6 use register bits.
                                if (!isPGT4 && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000)
                                {
                                    statusCtrl = _DeviceWidget.GetControl("3_D02Fixed") as IProLinkStatusControl;
                                }
                                else
                                {
                                    statusCtrl = _DeviceWidget.GetControl("Register5588Bit7") as IProLinkStatusControl;
                                }
                                if (errorInfo == "Sucess")
                                {
                                    if (!isPGT4 && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000)
                                    {
                                        this.Device.Write("3_D02Fixed", true);
                                        this.Device.Write("5_DO2Status", true);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("True");
                                        }
                                    }
                                    else
                                    {
                                        // Writes 1 to both register bits, then sets the control
                                        // text to "True".
                                        this.Device.Write("Register5588Bit7", 1);
                                        this.Device.Write("Register5588Bit15", 1);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("True");
                                        }

                                    }
                                }
                                else
                                {
                                    if (!isPGT4 && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.Mass6000)
                                    {
                                        this.Device.Write("3_D02Fixed", false);
                                        this.Device.Write("5_DO2Status", false);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("False");
                                        }
                                    }
                                    else
                                    {
                                        // Writes 0 to both register bits, then sets the control
                                        // text to "False".
                                        this.Device.Write("Register5588Bit7", 0);
                                        this.Device.Write("Register5588Bit15", 0);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("False");
                                        }

                                    }

                                }
                            }
                            break;

                        case "FixOutputTo3":
                            // PrecisionMeter and CTypeMeter use the single item PrecisionDO2Fixed
                            // for output 3.
                            if (Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.PrecisionMeter || Device.Identity.DeviceTypeCode == (int)DeviceTypeCode.CTypeMeter)
                            {
                                statusCtrl = _DeviceWidget.GetControl("PrecisionDO2Fixed") as IProLinkStatusControl;
                                if (errorInfo == "Sucess")
                                {
                                    this.Device.Write("PrecisionDO2Fixed", true);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("True");
                                    }
                                }
                                else
                                {
                                    this.Device.Write("PrecisionDO2Fixed", false);
                                    if (statusCtrl != null)
                                    {
                                        statusCtrl.SetStatus("False");
                                    }
                                }
                            }
                            else
                            {
                                // For output 3, only RFT9739ENTF and RFT9739TC3 use
                                // Register5589Bit1 and Register5589Bit0. All other devices use
                                // 4_D03Fixed and 8_DO3Status.
                                if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3)
                                {
                                    statusCtrl = _DeviceWidget.GetControl("4_D03Fixed") as IProLinkStatusControl;
                                }
                                else
                                {
                                    statusCtrl = _DeviceWidget.GetControl("Register5589Bit1") as IProLinkStatusControl;
                                }

                                if (errorInfo == "Sucess")
                                {
                                    if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3)
                                    {
                                        this.Device.Write("4_D03Fixed", true);
                                        this.Device.Write("8_DO3Status", true);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("True");
                                        }
                                    }
                                    else
                                    {
                                        // Register5589Bit1 is the fixed flag shown by the control.
                                        // Register5589Bit0 is written together with it.
                                        this.Device.Write("Register5589Bit1", 1);
                                        this.Device.Write("Register5589Bit0", 1);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("True");
                                        }
                                    }

                                }
                                else
                                {
                                    if (Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739ENTF && Device.Identity.DeviceTypeCode != (int)DeviceTypeCode.RFT9739TC3)
                                    {
                                        this.Device.Write("4_D03Fixed", false);
                                        this.Device.Write("8_DO3Status", false);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("False");
                                        }
                                    }
                                    else
                                    {
                                        // Failure clears both register bits to 0 and sets the
                                        // control text to "False".
                                        this.Device.Write("Register5589Bit1", 0);
                                        this.Device.Write("Register5589Bit0", 0);
                                        if (statusCtrl != null)
                                        {
                                            statusCtrl.SetStatus("False");
                                        }
                                    }
                                }
                            }
                            break;

                    }
                }
            }
        }

    }
}
