/*
 * Drives the enabled and visible state of a HART burst-message screen with three burst slots,
 * suffixed Index0, Index1 and Index2, each with a control flag, a command number, trigger
 * settings, update times and eight variables. Before a write, the update-time values are scaled.
 * After a read or a value change, the widget is refreshed, but only for the listed device type
 * codes or when HartUniversalMode reads "7". EnableDisableSet1/2/3 read each slot's burst flag
 * from the device, cache the slot's command item and control in fields, and call ShowHideSetN,
 * which sets two visibility flags per slot. HideOrShowGroup combines those cached flags to show
 * the whole group, show only four variable labels, or hide the group, so the EnableDisableSetN
 * calls must run first for it to see current state.
 */
using System;
using ProLink.Core;
using ProLink.DeviceUI.Views;
using ProLink.Controls;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows.Controls;
using System.Collections.Generic;
using ProLink.DA;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    ///     Communication HART Mediator
    /// </summary>
    public class CommunicationHartMediator : WidgetMediatorBase
    {
        #region Fields
        /// <summary>
        /// Used only by EnableDisableControls to record exceptions raised while it refreshes the
        /// controls.
        /// </summary>
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Each setN field holds slot N's BurstCommandIndex item and each ControlN field holds the
        /// "SetN" control. EnableDisableSetN stores them, and ShowHideSetN reads them without
        /// fetching them again, so ShowHideSetN needs its EnableDisableSetN to have run first.
        /// </summary>
        private DataItem set3;
        /// <summary>
        /// Shown or hidden by ShowHideSet3 and hidden by EnableDisableSet3 when burst is off for
        /// slot 3.
        /// </summary>
        private IProLinkControl ControlThree;
        private DataItem set2;
        private IProLinkControl ControlTwo;
        private DataItem set1;
        private IProLinkControl ControlOne;
        /// <summary>
        /// Holds the last burst-control value read from the device by EnableDisableSetN. These
        /// start false, so HideOrShowGroup hides the group until at least one EnableDisableSetN has
        /// read a true value.
        /// </summary>
        private bool burstControl1;
        private bool burstControl2;
        private bool burstControl3;
        /// <summary>
        /// Each slot has a pair of flags: Visible is true only for command 9, and PartiallyVisible
        /// is false only for command 33. All six flags start true, so a slot whose
        /// EnableDisableSetN has not yet run counts as fully visible in HideOrShowGroup.
        /// </summary>
        private bool IsBusrtMessageVisible = true;
        /// <summary>
        /// The pair for slot 1 is the unsuffixed one. The pair with suffix 1 belongs to slot 2 and
        /// the pair with suffix 2 belongs to slot 3.
        /// </summary>
        private bool IsBusrtMessagePartiallyVisible = true;
        private bool IsBusrtMessageVisible1 = true;
        private bool IsBusrtMessagePartiallyVisible1 = true;
        private bool IsBusrtMessageVisible2 = true;
        private bool IsBusrtMessagePartiallyVisible2 = true;
            #endregion Fields

        #region Constructors

            /// <summary>
        /// Initializes a new instance of the <see cref="CommunicationHartMediator" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public CommunicationHartMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion Constructors

        #region Public Methods
        /// <summary>
        /// Fires when [before write items].
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="WriteItemsEventArgs"/> instance containing the event data.</param>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            // The base handling runs first, so the scaling below applies to whatever values the
            // base leaves in the collection.
            base.BeforeWriteItems(source, eventArgs);

            // Each item's Value is replaced in place, so the scaled number is what goes on to be
            // written.
            foreach (var item in eventArgs.ItemValueCollection)
            {
                // The match covers only the six update-time items, the normal and the maximum time
                // for each of the three slots. Every other item passes through unchanged.
                if (item.Name == "BurstMessageUpdateTimeIndex0" || item.Name == "BurstMessageUpdateTimeIndex1" 
                    || item.Name == "BurstMessageUpdateTimeIndex2" || item.Name == "BurstMessageMaxUpdateTimeIndex0"
                    || item.Name == "BurstMessageMaxUpdateTimeIndex1" || item.Name == "BurstMessageMaxUpdateTimeIndex2")
                {
                    item.Value = Convert.ToDouble(item.Value) * 1000 * 32; 
                }
            }
        }
        /// <summary>
        /// Afters the read items.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The event arguments.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base read handling runs before the item values below are inspected, so they
            // reflect the read.
            base.AfterReadItems(source, eventArgs);
            // HartUniversalMode is read from the widget's items, not from the device. A missing
            // item or a null value simply fails that part of the gate.
            var hartUniversalMode = _DeviceWidget.GetItem("HartUniversalMode");
            // Runs for every device type, outside the gate below.
            EnableDisableEventNotificationButton();

            // The gate passes for nine fixed device type codes, or for any device whose
            // HartUniversalMode item has a value whose string form is "7". The same condition is
            // repeated in DeviceValueChanged and, in a different form, in UserValueChanged.
            if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x4C
                || Device.Identity.DeviceTypeCode == 0x4B || Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x15
                || Device.Identity.DeviceTypeCode == 0x3D || Device.Identity.DeviceTypeCode == 0x17 || Device.Identity.DeviceTypeCode == 0x52
                || ((hartUniversalMode != null) && (hartUniversalMode.Value != null) && (hartUniversalMode.Name == "HartUniversalMode") && (hartUniversalMode.Value.ToString() == "7")))
            {
                // Only the group visibility is refreshed here. It uses the flags cached by earlier
                // EnableDisableSetN calls, so the slot states read just now take effect only after
                // those methods run again.
                HideOrShowGroup();
            }
        }

        /// <summary>
        /// Devices the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The event arguments.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs first, and the rest of this method reads the values
            // afterwards.
            base.DeviceValueChanged(sender, eventArgs);

            var hartUniversalMode = _DeviceWidget.GetItem("HartUniversalMode");
            // The filter reacts only to a slot's burst control, burst command or trigger mode, or
            // to HartUniversalMode. Any other item skips straight to the event-notification update
            // at the end.
            if (eventArgs.Item.Name == "BurstControlIndex0" || eventArgs.Item.Name == "BurstControlIndex1"
                || eventArgs.Item.Name == "BurstControlIndex2" || eventArgs.Item.Name == "BurstCommandIndex0"
                || eventArgs.Item.Name == "BurstCommandIndex1" || eventArgs.Item.Name == "BurstCommandIndex2"
                || eventArgs.Item.Name == "BurstMessageTriggerModeIndex0" || eventArgs.Item.Name == "BurstMessageTriggerModeIndex1"
                || eventArgs.Item.Name == "BurstMessageTriggerModeIndex2" || eventArgs.Item.Name == "HartUniversalMode")
            {
                // This is the same device gate as in AfterReadItems. Here hartUniversalMode comes
                // from the widget, so when the changed item is HartUniversalMode itself, the value
                // in the widget is the one tested.
                if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x4C
                    || Device.Identity.DeviceTypeCode == 0x4B || Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x15
                    || Device.Identity.DeviceTypeCode == 0x3D || Device.Identity.DeviceTypeCode == 0x17 || Device.Identity.DeviceTypeCode == 0x52
                    || ((hartUniversalMode != null) && (hartUniversalMode.Value != null) && (hartUniversalMode.Name == "HartUniversalMode") && (hartUniversalMode.Value.ToString() == "7")))
                {
                    // A control or command change refreshes only its own slot. A trigger-mode or
                    // HartUniversalMode change matches no case and goes straight to the shared
                    // refresh below.
                    switch (eventArgs.Item.Name)
                    {
                        case "BurstControlIndex0":
                        case "BurstCommandIndex0":
                            EnableDisableSet1();
                            break;
                        case "BurstControlIndex1":
                        case "BurstCommandIndex1":
                            EnableDisableSet2();
                            break;
                        case "BurstControlIndex2":
                        case "BurstCommandIndex2":
                            EnableDisableSet3();
                            break;
                    }

                    // This must follow the slot refresh, because it combines the burstControlN
                    // fields and visibility flags that EnableDisableSetN and ShowHideSetN have
                    // just updated.
                    HideOrShowGroup();
                    VariableAssignments();
                    // Runs last, so its per-slot enable or disable of the max update time and
                    // trigger value, based on trigger mode alone, is the state that remains. For
                    // example, with burst off and trigger mode 1, EnableDisableSet1 disables
                    // BurstMessageMaxUpdateTimeIndex0, and TriggerOptions then enables it again.
                    TriggerOptions();
                }
            }

            // Runs for every device value change, whatever the item name or device type.
            EnableDisableEventNotificationButton();
            
        }

        /// <summary>
        /// Enables the "EventNotification" control when any of the three burst-control items reads
        /// "1". The method never disables the control: if all three are present and none reads "1",
        /// or if any item or value is missing, the control keeps its current state.
        /// </summary>
        private void EnableDisableEventNotificationButton()
        {
            var eventNotificationBtn = _DeviceWidget.GetControl("EventNotification");
            if (eventNotificationBtn != null)
            {
                var burstControl1ValueItem = _DeviceWidget.GetItem("BurstControlIndex0");
                var burstControl2ValueItem = _DeviceWidget.GetItem("BurstControlIndex1");
                var burstControl3ValueItem = _DeviceWidget.GetItem("BurstControlIndex2");

                // All three burst-control items must exist and have values. If even one is
                // missing, no slot is checked.
                if (burstControl1ValueItem != null && burstControl1ValueItem.Value != null
                    && burstControl2ValueItem != null && burstControl2ValueItem.Value != null
                    && burstControl3ValueItem != null && burstControl3ValueItem.Value != null)
                {
                    // The comparison is on the string form, so a value whose string is "True"
                    // rather than "1" does not match.
                    if ((burstControl1ValueItem.Value.ToString() == "1") 
                        || (burstControl2ValueItem.Value.ToString() == "1")
                        || (burstControl3ValueItem.Value.ToString() == "1"))
                    {
                        // The control is enabled once, however many slots read "1".
                        this._DeviceWidget.EnableControl(eventNotificationBtn);
                    }
                }
            }
        }

        /// <summary>
        /// User the value changed.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="eventArgs">
        /// The event arguments.
        /// </param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // The base handling runs before the gate is tested.
            base.UserValueChanged(sender, eventArgs);
            // Unlike the other handlers, the HartUniversalMode test here uses the item the user
            // just changed. On an unlisted device, changing any other item does nothing further,
            // even if HartUniversalMode is already "7".
            if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x4C
                || Device.Identity.DeviceTypeCode == 0x4B || Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x15
                || Device.Identity.DeviceTypeCode == 0x3D || Device.Identity.DeviceTypeCode == 0x17 || Device.Identity.DeviceTypeCode == 0x52
                || (eventArgs.Item.Name != null && eventArgs.Item.Value != null && eventArgs.Item.Name == "HartUniversalMode" && eventArgs.Item.Value.ToString() == "7"))
            {
                HideOrShowGroup();
            }            
        }

        /// <summary>
        /// Used to EnableDisable Controls Based On Conditions
        /// </summary>

        public void EnableDisableControls()
        {
            // Runs the full refresh in a fixed order. TriggerOptions runs first here, so the
            // EnableDisableSetN calls that follow decide the final enabled state of each slot's
            // max update time and trigger value. This is the reverse of the order in
            // DeviceValueChanged.
            try
            {
                // Any exception from a step, such as Convert.ToInt16 on a value that is not
                // numeric, skips every later step. The exception is logged in the catch block and
                // not rethrown.
                TriggerOptions();
                EnableDisableSet1();
                EnableDisableSet2();
                EnableDisableSet3();
                HideOrShowGroup();
                VariableAssignments();
            }
            catch (Exception ex)
            {
                log.Error("Exception captured while performing burst mode operation", ex);
            }
        }

        /// <summary>
        /// Used to EnableDisableSet1 Controls Based On Conditions
        /// </summary>

        public void EnableDisableSet1()
        {
            // These fields are overwritten on every call, and ShowHideSet1 depends on them.
            set1 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var BurstMsgTrigMode1 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex0");
            ControlOne = _DeviceWidget.GetControl("Set1");
            // The burst flag is read from the device through ReadValue<bool>, not from the
            // widget's BurstControlIndex0 item.
            burstControl1 = Device.ReadValue<bool>("BurstControlIndex0");
            if (burstControl1)
            {
                // With burst on, the command and all four trigger and update-time items are
                // enabled first. The command-specific rules below then narrow that down. The eight
                // variables of this slot are left to ShowHideSet1.
                _DeviceWidget.EnableItem("BurstCommandIndex0");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex0", "BurstMessageTriggerValueIndex0", "BurstMessageUpdateTimeIndex0","BurstMessageMaxUpdateTimeIndex0");
                // If the command item or its value is missing, ShowHideSet1 is not called, so the
                // visibility flags for slot 1 keep their previous values.
                if (set1 != null && set1.Value != null)
                {
                    // ShowHideSet1 runs before the command-48 check, so the visibility flags are
                    // updated even when the trigger items are then disabled.
                    ShowHideSet1();
                    // Command 48 disables all four trigger and update-time items for this slot,
                    // whatever the trigger mode.
                    if (Convert.ToInt16(set1.Value) == 48)
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex0", "BurstMessageUpdateTimeIndex0","BurstMessageMaxUpdateTimeIndex0","BurstMessageTriggerValueIndex0");
                    }
                    else
                    {
                        // For any command other than 48, the trigger mode and update time stay
                        // enabled, and only the max update time and trigger value depend on the
                        // mode.
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex0", "BurstMessageUpdateTimeIndex0");
                        // Trigger mode 0 disables the max update time and trigger value. Any other
                        // mode, or a missing mode value, enables them.
                        if (BurstMsgTrigMode1 != null && BurstMsgTrigMode1.Value != null && Convert.ToInt16(BurstMsgTrigMode1.Value) == 0)
                        {
                            _DeviceWidget.EnableOrDisableItems(false, "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0");
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "BurstMessageMaxUpdateTimeIndex0", "BurstMessageTriggerValueIndex0");
                        }
                    }
                }
            }
            else
            {
                // With burst off, the slot's command, Set1 control, variables and trigger items
                // are all disabled or hidden, whatever the command value is.
                _DeviceWidget.DisableItem("BurstCommandIndex0");
                _DeviceWidget.HideControl(ControlOne);
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex0", "BurstMessageTriggerValueIndex0", "BurstMessageUpdateTimeIndex0","BurstMessageMaxUpdateTimeIndex0");
                // Burst off sets the same flags as an unrecognised command, so HideOrShowGroup
                // treats this slot as contributing nothing.
                IsBusrtMessageVisible = false;
                IsBusrtMessagePartiallyVisible = true;
            }
        }

        /// <summary>
        /// Used to EnableDisableSet2 Controls Based On Conditions
        /// </summary>

        public void EnableDisableSet2()
        {
            // This has the same structure as EnableDisableSet1, for slot 2, with the fields set2
            // and ControlTwo and the flags with suffix 1.
            set2 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var BurstMsgTrigMode2 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex1");
            ControlTwo = _DeviceWidget.GetControl("Set2");
            burstControl2 = Device.ReadValue<bool>("BurstControlIndex1");
            if (burstControl2)
            {
                _DeviceWidget.EnableItem("BurstCommandIndex1");
                // Unlike slot 1, all eight variables of slot 2 are enabled here before
                // ShowHideSet2 decides which of them are shown.
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex1", "BurstMessageTriggerValueIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1");
                if (set2 != null && set2.Value != null)
                {
                    ShowHideSet2();
                    if (Convert.ToInt16(set2.Value) == 48)
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex1", "BurstMessageUpdateTimeIndex1");
                        if (BurstMsgTrigMode2 != null && BurstMsgTrigMode2.Value != null && Convert.ToInt16(BurstMsgTrigMode2.Value) == 0)
                        {
                            _DeviceWidget.EnableOrDisableItems(false, "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1");
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "BurstMessageMaxUpdateTimeIndex1", "BurstMessageTriggerValueIndex1");
                        }
                    }
                }
            }
            else
            {
                _DeviceWidget.DisableItem("BurstCommandIndex1");
                _DeviceWidget.HideControl(ControlTwo);
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex1", "BurstMessageTriggerValueIndex1", "BurstMessageUpdateTimeIndex1", "BurstMessageMaxUpdateTimeIndex1");
                IsBusrtMessageVisible1 = false;
                IsBusrtMessagePartiallyVisible1 = true;
            }
        }

        /// <summary>
        /// Used to EnableDisableSet3 Controls Based On Conditions
        /// </summary>

        public void EnableDisableSet3()
        {
            // This has the same structure as EnableDisableSet1, for slot 3, with the fields set3
            // and ControlThree and the flags with suffix 2.
            set3 = _DeviceWidget.GetItem("BurstCommandIndex2");
            var BurstMsgTrigMode3 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex2");
            ControlThree = _DeviceWidget.GetControl("Set3");
            burstControl3 = Device.ReadValue<bool>("BurstControlIndex2");
            if (burstControl3)
            {
                _DeviceWidget.EnableItem("BurstCommandIndex2");
                // All eight variables of slot 3 are enabled here before ShowHideSet3 decides which
                // of them are shown.
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex2", "BurstMessageTriggerValueIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2");
                if (set3 != null && set3.Value != null)
                {
                    ShowHideSet3();
                    if (Convert.ToInt16(set3.Value) == 48)
                    {
                        _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2");
                    }
                    else
                    {
                        _DeviceWidget.EnableOrDisableItems(true, "BurstMessageTriggerModeIndex2", "BurstMessageUpdateTimeIndex2");
                        if (BurstMsgTrigMode3 != null && BurstMsgTrigMode3.Value != null && Convert.ToInt16(BurstMsgTrigMode3.Value) == 0)
                        {
                            _DeviceWidget.EnableOrDisableItems(false, "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2");
                        }
                        else
                        {
                            _DeviceWidget.EnableOrDisableItems(true, "BurstMessageMaxUpdateTimeIndex2", "BurstMessageTriggerValueIndex2");
                        }
                    }
                }
            }
            else
            {
                _DeviceWidget.DisableItem("BurstCommandIndex2");
                _DeviceWidget.HideControl(ControlThree);
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                _DeviceWidget.EnableOrDisableItems(false, "BurstMessageTriggerModeIndex2", "BurstMessageTriggerValueIndex2", "BurstMessageUpdateTimeIndex2", "BurstMessageMaxUpdateTimeIndex2");
                IsBusrtMessageVisible2 = false;
                IsBusrtMessagePartiallyVisible2 = true;
            }
        }

        /// <summary>
        /// Used to ShowHide Controls Based On Conditions - Set3
        /// </summary>

        public void ShowHideSet3()
        {
            // This requires set3 to be non-null with a value, which EnableDisableSet3 checks
            // before calling. Command 9 shows the Set3 control and all eight variables and makes
            // both flags true.
            if (Convert.ToInt16(set3.Value) == 9)
            {
                IsBusrtMessageVisible2 = true;
                IsBusrtMessagePartiallyVisible2 = true;
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                _DeviceWidget.ShowControl(ControlThree);
                _DeviceWidget.ShowOrHideItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
            }
            else if (Convert.ToInt16(set3.Value) == 33)
            {
                // Command 33 shows only variables 0 to 3 and hides 4 to 7. Both flags become
                // false, which is the only case that lets HideOrShowGroup choose the partial,
                // four-label view.
                IsBusrtMessageVisible2 = false;
                IsBusrtMessagePartiallyVisible2 = false;
                _DeviceWidget.ShowControl(ControlThree);
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2");
                _DeviceWidget.ShowOrHideItems(true, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2");
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
            }
            else
            {
                // Any other command hides the Set3 control and all eight variables. Visible
                // becomes false and PartiallyVisible becomes true, which is the same state as
                // burst off.
                IsBusrtMessageVisible2 = false;
                IsBusrtMessagePartiallyVisible2 = true;
                _DeviceWidget.HideControl(ControlThree);
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
            }
        }

        /// <summary>
        /// Used to ShowHide Controls Based On Conditions - Set2
        /// </summary>

        public void ShowHideSet2()
        {
            // This has the same three cases as ShowHideSet3 for slot 2: 9 shows all eight
            // variables, 33 shows four, and anything else hides them. It reads set2, which
            // EnableDisableSet2 stores, and Convert.ToInt16 runs once for each comparison.
            if (Convert.ToInt16(set2.Value) == 9)
            {
                _DeviceWidget.ShowControl(ControlTwo);
                _DeviceWidget.ShowOrHideItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                IsBusrtMessageVisible1 = true;
                IsBusrtMessagePartiallyVisible1 = true;
            }
            else if (Convert.ToInt16(set2.Value) == 33)
            {
                // The hidden variables 4 to 7 keep whatever enabled state EnableDisableSet2 gave
                // them. Only their visibility changes.
                _DeviceWidget.ShowControl(ControlTwo);
                _DeviceWidget.ShowOrHideItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1");
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1");
                IsBusrtMessageVisible1 = false;
                IsBusrtMessagePartiallyVisible1 = false;
            }
            else
            {
                // This is the same flag state as burst off for slot 2.
                _DeviceWidget.HideControl(ControlTwo);
                IsBusrtMessageVisible1 = false;
                IsBusrtMessagePartiallyVisible1 = true;
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
            }
        }

        /// <summary>
        /// Used to ShowHide Controls Based On Conditions - Set1
        /// </summary>

        public void ShowHideSet1()
        {
            // This has the same three cases for slot 1, using set1 and ControlOne from
            // EnableDisableSet1. It is the only place where slot 1's variables are enabled.
            if (Convert.ToInt16(set1.Value) == 9)
            {
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                _DeviceWidget.ShowControl(ControlOne);
                _DeviceWidget.ShowOrHideItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                IsBusrtMessageVisible = true;
                IsBusrtMessagePartiallyVisible = true;
            }
            else if (Convert.ToInt16(set1.Value) == 33)
            {
                _DeviceWidget.ShowControl(ControlOne);
                _DeviceWidget.ShowOrHideItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0");
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                _DeviceWidget.EnableOrDisableItems(true, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0");
                IsBusrtMessageVisible = false;
                IsBusrtMessagePartiallyVisible = false;
            }
            else
            {
                _DeviceWidget.HideControl(ControlOne);
                _DeviceWidget.ShowOrHideItems(false, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                IsBusrtMessageVisible = false;
                IsBusrtMessagePartiallyVisible = true;
            }
        }

        /// <summary>
        /// Shows the "HARTBurstMessage" group with all eight variable labels, shows it with only
        /// labels 0 to 3, or hides it. The choice depends entirely on the cached burstControlN
        /// fields and visibility flags, and no item is read here.
        /// </summary>
        public void HideOrShowGroup()
        {
            // These are the labels hidden in the partial view: 5, 6 and 7 here, and label 4 added
            // below.
            List<string> controlNames = new List<string>()
            {
                "BurstVariable5",
                "BurstVariable6",
                "BurstVariable7",
            };


            // These are all eight labels shown in the full view, with label 4 added below.
            List<string> controlNamesManufacturers = new List<string>()
            {
                "BurstVariable0",
                "BurstVariable1",
                "BurstVariable2",
                "BurstVariable3",
                "BurstVariable5",
                "BurstVariable6",
                "BurstVariable7"
            };

            // These are the four labels shown in the partial view.
            string[] controlNamesManufactures = new string[]
            {
                "BurstVariable0",
                "BurstVariable1",
                "BurstVariable2",
                "BurstVariable3"
            };

            // The label control for variable 4 has a different name, depending on whether the
            // device reports HART universal mode support.
            if (Device.IsThisHARTUniversalModeSupportedDevice)
            {
                controlNames.Add("BurstVariablefour");
                controlNamesManufacturers.Add("BurstVariablefour");
            }
            else
            {
                controlNames.Add("BurstVariable4");
                controlNamesManufacturers.Add("BurstVariable4");
            }

            // If the last read of every slot's burst flag was false, the group is hidden whatever
            // the visibility flags say.
            if (burstControl1 || burstControl2 || burstControl3)
            {
                // Any slot showing command 9 is enough for the full view, even if another slot has
                // command 33.
                if (IsBusrtMessageVisible2 || IsBusrtMessageVisible1 || IsBusrtMessageVisible)
                {
                    _DeviceWidget.ShowGroup("HARTBurstMessage");
                    foreach (string controlName in controlNamesManufacturers)
                    {
                        var labelControl = this._DeviceWidget.GetControl(controlName) as ProLinkStaticTextBlock;
                        this._DeviceWidget.ShowControl(labelControl);
                    }
                }
                else if ((!IsBusrtMessagePartiallyVisible2 && !IsBusrtMessagePartiallyVisible && !IsBusrtMessagePartiallyVisible1)
                    || ((!IsBusrtMessagePartiallyVisible2 || !IsBusrtMessagePartiallyVisible || !IsBusrtMessagePartiallyVisible1)
                        && (!IsBusrtMessageVisible2 || !IsBusrtMessageVisible1 || !IsBusrtMessageVisible)))
                {
                    // In this branch every Visible flag is false, so the condition above is true
                    // exactly when at least one PartiallyVisible flag is false, which means some
                    // slot has command 33. For example, with slot 1 on command 33 and slot 2 on
                    // command 1, labels 0 to 3 are shown and 4 to 7 are hidden.
                    _DeviceWidget.ShowGroup("HARTBurstMessage");
                   foreach (string controlName in controlNamesManufactures)
                    {
                        var labelControl = this._DeviceWidget.GetControl(controlName) as ProLinkStaticTextBlock;
                        this._DeviceWidget.ShowControl(labelControl);
                    }
                    foreach (string controlName in controlNames)
                    {
                        var labelControl = this._DeviceWidget.GetControl(controlName) as ProLinkStaticTextBlock;
                        this._DeviceWidget.HideControl(labelControl);
                    }
                } 
                else
                {
                    // This is reached when burst is on somewhere but no slot has command 9 or 33.
                    this._DeviceWidget.HideGroup("HARTBurstMessage");
                }
            }
            else
            {
                // This is reached when none of the cached burst-control fields is true.
                this._DeviceWidget.HideGroup("HARTBurstMessage");
            }
        }

        /// <summary>
        /// Reads the three command items and the three burst-control items from the widget. When
        /// any control item converts to 1 and all three commands have values, it converts each
        /// command to Int16. A value that does not convert throws from here.
        /// </summary>
        public void VariableAssignments()
        {
            var set1 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var set2 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var set3 = _DeviceWidget.GetItem("BurstCommandIndex2");
            var Burst1 = _DeviceWidget.GetItem("BurstControlIndex0");
            var Burst2 = _DeviceWidget.GetItem("BurstControlIndex1");
            var Burst3 = _DeviceWidget.GetItem("BurstControlIndex2");
            // Unlike EnableDisableEventNotificationButton, the control items are compared
            // numerically here, so a value of 1 in any form that converts to Int16 qualifies.
            if ((Burst1 != null && Burst1.Value != null && Convert.ToInt16(Burst1.Value) == 1)
                 || (Burst2 != null && Burst2.Value != null && Convert.ToInt16(Burst2.Value) == 1)
                 || (Burst3 != null && Burst3.Value != null && Convert.ToInt16(Burst3.Value) == 1))
            {
                // All three command items must have values. If any is missing, nothing more is
                // done.
                if (set1 != null && set1.Value != null && set2 != null && set2.Value != null && set3 != null && set3.Value != null)
                {
                        var cmdnum1 = Convert.ToInt16(set1.Value);
                        var cmdnum2 = Convert.ToInt16(set2.Value);
                        var cmdnum3 = Convert.ToInt16(set3.Value);
                }
            }
        }

        /// <summary>
        /// Used to trigger options For Burst Mode
        /// </summary>
        public void TriggerOptions()
        {
            // These are local reads from the widget, not the setN fields, so this method does not
            // depend on EnableDisableSetN having run.
            var set1 = _DeviceWidget.GetItem("BurstCommandIndex0");
            var set2 = _DeviceWidget.GetItem("BurstCommandIndex1");
            var set3 = _DeviceWidget.GetItem("BurstCommandIndex2");
            var lowerTable = _DeviceWidget.GetControl("LowerTable");
            var updateRateGroupTable = _DeviceWidget.GetControl("UpdateRateGroupTable");
            var BurstMsgTrigMode1 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex0");
            var BurstMsgTrigMode2 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex1");
            var BurstMsgTrigMode3 = _DeviceWidget.GetItem("BurstMessageTriggerModeIndex2");


            // If any of the three command items or values is missing, nothing is changed,
            // including the trigger-mode rules below.
            if (set1 != null && set1.Value != null && set2 != null && set2.Value != null && set3 != null && set3.Value != null)
            {
                // Only the first slot whose command is 1, 2 or 48 has its variables disabled,
                // because the branches form an else-if chain. For example, with commands 9, 48 and
                // 1, only slot 2's variables are disabled, and updateRateGroupTable is enabled
                // once.
                if (Convert.ToInt16(set1.Value) == 1 || Convert.ToInt16(set1.Value) == 2 || Convert.ToInt16(set1.Value) == 48)
                {
                    _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index0", "BurstMessageVariable1Index0", "BurstMessageVariable2Index0", "BurstMessageVariable3Index0", "BurstMessageVariable4Index0", "BurstMessageVariable5Index0", "BurstMessageVariable6Index0", "BurstMessageVariable7Index0");
                    _DeviceWidget.EnableControl(updateRateGroupTable);
                }
                else if (Convert.ToInt16(set2.Value) == 1 || Convert.ToInt16(set2.Value) == 2 || Convert.ToInt16(set2.Value) == 48)
                {
                    _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index1", "BurstMessageVariable1Index1", "BurstMessageVariable2Index1", "BurstMessageVariable3Index1", "BurstMessageVariable4Index1", "BurstMessageVariable5Index1", "BurstMessageVariable6Index1", "BurstMessageVariable7Index1");
                    _DeviceWidget.EnableControl(updateRateGroupTable);
                }
                else if (Convert.ToInt16(set3.Value) == 1 || Convert.ToInt16(set3.Value) == 2 || Convert.ToInt16(set3.Value) == 48)
                {
                    _DeviceWidget.EnableOrDisableItems(false, "BurstMessageVariable0Index2", "BurstMessageVariable1Index2", "BurstMessageVariable2Index2", "BurstMessageVariable3Index2", "BurstMessageVariable4Index2", "BurstMessageVariable5Index2", "BurstMessageVariable6Index2", "BurstMessageVariable7Index2");
                    _DeviceWidget.EnableControl(updateRateGroupTable);
                }
                // These three checks run for every slot, whether or not burst is on. Trigger mode
                // 0 disables the max update time and trigger value, and any other or missing mode
                // enables them.
                if (BurstMsgTrigMode1 != null && BurstMsgTrigMode1.Value != null && Convert.ToInt16(BurstMsgTrigMode1.Value) == 0)
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex0");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex0");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex0");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex0");
                }
                if (BurstMsgTrigMode2 != null && BurstMsgTrigMode2.Value != null && Convert.ToInt16(BurstMsgTrigMode2.Value) == 0)
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex1");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex1");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex1");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex1");
                }
                if (BurstMsgTrigMode3 != null && BurstMsgTrigMode3.Value != null && Convert.ToInt16(BurstMsgTrigMode3.Value) == 0)
                {
                    _DeviceWidget.DisableItem("BurstMessageMaxUpdateTimeIndex2");
                    _DeviceWidget.DisableItem("BurstMessageTriggerValueIndex2");
                }
                else
                {
                    _DeviceWidget.EnableItem("BurstMessageMaxUpdateTimeIndex2");
                    _DeviceWidget.EnableItem("BurstMessageTriggerValueIndex2");
                }
            }
        }
        #endregion Public Methods

    }
}
