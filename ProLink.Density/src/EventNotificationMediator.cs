/*
 * Shows or hides the event notification settings according to the device item
 * "HART7EventNotifyControl", and publishes a widget state for each alert from its severity item.
 * InitializeSubscription, DeviceValueChanged and UserValueChanged read that control value: zero
 * hides the alert group boxes, the timing fields and the info labels, and any other value shows
 * them. For device type codes 0x46, 0x47, 0x4C, 0x4F and 0x52, AfterSubscribe, AfterReadItems and
 * DeviceValueChanged also publish alert states and then hide any group box that has no visible
 * check box. BeforeWriteItems replaces three timing values with scaled unsigned integers before
 * they are written.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;
namespace ProLink.Density
{
    /// <summary>
    /// Every override here calls its base method first, so the base handling of each lifecycle
    /// event has run before this class changes visibility, publishes states or rewrites values.
    /// Device and _DeviceWidget come from the base class and are used by all the helpers.
    /// </summary>
    class EventNotificationMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Only GetConvertedValue writes to this logger, when a timing value fails to convert. NLog
        /// names the logger after this class.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// All arguments go to the base constructor unchanged. No visibility is set here; the first
        /// show or hide happens in InitializeSubscription.
        /// </summary>
        public EventNotificationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Called after constructor
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The control value is read through Device.ReadValue<int> here, while the two change
            // handlers read it from the event item. Zero hides the settings, and any other value,
            // such as 1, 2 or -1, shows them.
            if (Device.ReadValue<int>("HART7EventNotifyControl")==0)
            {
                // Both helpers get the same flag, so the group boxes, the timing fields and the
                // info labels change together. The two change handlers repeat this pair of calls.
                EnableorDisableItems(false);
                ShoworHideInfo(false);
            }
            else
            {
                EnableorDisableItems(true);
                ShoworHideInfo(true);
            }          
        }

        /// <summary>
        /// Sets Visible on four info labels. A name that resolves to no control, or to a control
        /// that is not a static text block, is skipped without error, so only matching text blocks
        /// change.
        /// </summary>
        private void ShoworHideInfo(bool condition)
        {
            String[] labelInfo = { "SelctAlarttoTriggerInfo", "AdjustTrigger", "AdjustTriggerInterval", "AdjustRetryTime" };
            foreach (String infoname in labelInfo)
            {
                var widget = _DeviceWidget.GetControl(infoname);
                if (widget != null)
                {
                    var text = widget as ProLinkStaticTextBlock;
                    if (text != null)
                    {
                        text.Visible = condition;
                    }                    
                }
            }
        }

        /// <summary>
        /// Updates UI based on changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // After the base call, two separate checks follow: the control toggle, then the device
            // type gated alert refresh. A single change to the control item can trigger both.
            base.DeviceValueChanged(sender, eventArgs);
            // Only a change to the control item alters visibility here. Changes to any other item
            // skip this branch and go straight to the device type check below.
            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                // Convert.ToInt16 accepts the boxed value as a number or as numeric text.
                // Non-numeric text or a value outside the Int16 range throws from this handler,
                // because nothing here catches it.
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    EnableorDisableItems(false);
                    ShoworHideInfo(false);
                }
                else
                {
                    EnableorDisableItems(true);
                    ShoworHideInfo(true);
                }
            }
            // This refresh runs on every device value change, not only on changes to severity
            // items, and only for these five device type codes. ShowHideAlerts runs before
            // ShowHideGroup, so the group check sees check box visibility as it is after this
            // pass's states are published. For example, when the control turns to 1, the branch
            // above shows all four boxes, and ShowHideGroup can then hide again any box with no
            // visible check box.
            if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x4C || Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x52)
            {
                ShowHideAlerts();
                ShowHideGroup();
            }
        }
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Uses the same device type gate and call order as DeviceValueChanged. Alert states
            // and group visibility are therefore computed once after subscribing, without waiting
            // for a value change.
            if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x4C || Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x52)
            {
                ShowHideAlerts();
                ShowHideGroup();
            }
        }
        /// <summary>
        /// Called when User changes values
        /// </summary>
        /// <param name="sender">The source control</param>
        /// <param name="eventArgs">The event arguments for the control</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Mirrors the toggle branch of DeviceValueChanged for a user edit of the control item,
            // but has no alert refresh. Group boxes shown here are not re-checked for visible
            // check boxes until a later device change, read or subscription event.
            if (eventArgs.Item.Name == "HART7EventNotifyControl")
            {
                if (Convert.ToInt16(eventArgs.Item.Value) == 0)
                {
                    EnableorDisableItems(false);
                    ShoworHideInfo(false);
                }
                else
                {
                    EnableorDisableItems(true);
                    ShoworHideInfo(true);
                }
            }
            
      }

        /// <summary>
        /// Only sets Visible: it shows or hides the four alert group boxes and the three timing
        /// fields together.
        /// </summary>
        private void EnableorDisableItems(bool condition)
        {
            // ShowHideGroup uses the same four names and may hide some of these boxes again after
            // they are shown here. A control with one of these names is changed only if it is a
            // group box layout; other types are skipped.
            String[] arraygroupboxnames = { "Failed", "Maintenance", "Advisory", "MaintenanceRequired" };
            foreach (string groupBoxs in arraygroupboxnames)
            {
                var widget = _DeviceWidget.GetControl(groupBoxs);
                if (widget != null)
                {
                    var groupBoxsWiget = widget as ProLinkGroupBoxLayout;
                    if (groupBoxsWiget != null)
                        groupBoxsWiget.Visible = condition;
                }
            }
            // These are the three items that BeforeWriteItems scales, so hiding them hides every
            // timing field whose value is converted on write.
            String[] Names = { "EventDebounceInterval", "EventNotificationretryTime","MaximumUpdatedTime" };
            foreach (string item in Names)
            {
                var widget = _DeviceWidget.GetControl(item);
                if (widget != null)
                {
                    // Visible is set through the base control interface, so a control of any type
                    // with one of these names is shown or hidden.
                    widget.Visible = condition;                   
                }
            }
        }

        /// <summary>
        /// Converts the timing values among the items to be written into device units
        /// </summary>
        /// <param name="source">The widget source object</param>
        /// <param name="eventArgs">The widget event arguments</param>
        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            // Each conversion reads the current widget item value through GetConvertedValue, not
            // the value in the write collection, and stores the scaled integer over that entry. An
            // item that is not in the collection is not converted, so only timing values being
            // written are changed.
            base.BeforeWriteItems(source, eventArgs);
            if (eventArgs.ItemValueCollection.Contains("EventNotificationretryTime"))
            {
               // For example, a retry time of 1.25 in the widget becomes 40000 in the outgoing
               // collection. If the conversion fails, 0 is written in its place.
               eventArgs.ItemValueCollection["EventNotificationretryTime"].Value = GetConvertedValue("EventNotificationretryTime");
            }
            if (eventArgs.ItemValueCollection.Contains("EventDebounceInterval"))
            {
                eventArgs.ItemValueCollection["EventDebounceInterval"].Value = GetConvertedValue("EventDebounceInterval");
            }
            if (eventArgs.ItemValueCollection.Contains("MaximumUpdatedTime"))
            {
                eventArgs.ItemValueCollection["MaximumUpdatedTime"].Value = GetConvertedValue("MaximumUpdatedTime");
            }
        }

        public uint GetConvertedValue(String ItemName)
        {
            try
            {
                // The value is scaled before the conversion, so the fraction is kept. For example,
                // 2.5 gives 80000, and 0.9 gives 28800.
                return Convert.ToUInt32(Convert.ToDouble(_DeviceWidget.GetItem(ItemName).Value) * 32000.0);
            }
            catch(Exception ex)
            {
                // Any failure, such as a missing item, a null value, a non-numeric text or a value
                // outside the uint range after scaling, ends up here.
                log.Error<Exception>(" Error while executing Event notification's Methods", ex);
            }
            // Reached only after the catch has logged. BeforeWriteItems then writes 0 for that
            // item.
            return 0;
        }

        /// <summary>
        /// Updates the alert states and group visibility after items are read
        /// </summary>
        /// <param name="source">The source control</param>
        /// <param name="eventArgs">The resultItems event arguments</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Runs the same device type gated refresh as AfterSubscribe, so alert states and group
            // visibility are recomputed from the items' DeviceValue after each read.
            base.AfterReadItems(source, eventArgs);
            if (Device.Identity.DeviceTypeCode == 0x46 || Device.Identity.DeviceTypeCode == 0x47 || Device.Identity.DeviceTypeCode == 0x4C || Device.Identity.DeviceTypeCode == 0x4F || Device.Identity.DeviceTypeCode == 0x52)
            {
                ShowHideAlerts();
                ShowHideGroup();
            }
        }

        /// <summary>
        /// Hides any of the four alert group boxes whose first child stack holds no visible check
        /// box. It shows a box only when at least one check box is visible and the control item
        /// reads as the text "1". A box with visible check boxes keeps its current visibility, for
        /// example the one set by EnableorDisableItems, whenever the control value is anything
        /// other than "1".
        /// </summary>
        private void ShowHideGroup()
        {
            String[] arraygroupboxnames = { "Failed", "Maintenance", "Advisory", "MaintenanceRequired" };
            foreach (string groupBoxs in arraygroupboxnames)
            {
                var widget = _DeviceWidget.GetControl(groupBoxs);
                if (widget !=null)
                {
                    ProLinkGroupBoxLayout groupBoxsWiget = widget as ProLinkGroupBoxLayout;
                    if (groupBoxsWiget != null)
                    {
                        // Only the box's first child is inspected, and only when it is a stack
                        // layout. Check boxes nested deeper or placed in later children are not
                        // counted.
                        ProLinkStackLayout stackLayout = groupBoxsWiget.ControlList[0] as ProLinkStackLayout;
                       
                        // If the first child is not a stack layout, or the stack is empty, the
                        // box's visibility is left as it is.
                        if(stackLayout!=null && stackLayout.ControlList.Count>0)
                        {
                            Boolean visiblecondition = false;
                            // Controls other than check boxes, such as labels, never count toward
                            // showing the box. The loop continues after a match, which changes
                            // only the work done, not the result.
                            foreach(IProLinkControl item in stackLayout.ControlList)
                            {
                                if (item is ProLinkCheckBox && item.Visible == true)
                                {
                                    visiblecondition = true;
                                }
                            }
                            if (visiblecondition)
                            {
                                // Reads the widget item's Value as text, while ShowHideAlerts
                                // reads the control value through Device.ReadValue. Only the text
                                // "1" passes here; a value of 2 does not, although the toggle
                                // handlers treat any non-zero value as on.
                                if (_DeviceWidget.GetItem("HART7EventNotifyControl").Value.ToString() == "1")
                                    groupBoxsWiget.Visible = true;
                            }
                            else
                                groupBoxsWiget.Visible = false;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each listed alert, maps the severity item's DeviceValue to one of five state names
        /// and publishes it on the widget. If the device control value is not 1, no state is
        /// published in this pass.
        /// </summary>
        private void ShowHideAlerts()
        {
            // Compares with 1 exactly, so a control value of 2 skips every alert, even though the
            // toggle handlers show the settings for it.
            if (Device.ReadValue<int>("HART7EventNotifyControl") == 1)
            {

                // Every block follows one pattern. A missing item or a null DeviceValue skips only
                // that alert. The severity maps 0 to Ignore, 1 to Maintenance, 3 to Failure, 4 to
                // OutofSpecification, and any other value to FunctionCheck, so 2, 5 and -1 all
                // publish FunctionCheck.
                DataItem item = _DeviceWidget.GetItem("ElectronicsFailed_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    // Convert.ToInt16 is called again for each comparison. A value that cannot be
                    // converted throws on the first test, and because no catch surrounds these
                    // blocks, the alerts after it are not processed in this pass.
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsFailed_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsFailed_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsFailed_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsFailed_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertElectronicsFailed_FunctionCheck");
                    }
                }

                // The blocks are independent and run in a fixed order. Each one reuses item, so a
                // missing sensor item does not stop the alerts that follow.
                item = _DeviceWidget.GetItem("SensorFailed_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertSensorFailed_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertSensorFailed_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertSensorFailed_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertSensorFailed_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertSensorFailed_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("ConfigurationError_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertConfigurationError_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertConfigurationError_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertConfigurationError_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertConfigurationError_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertConfigurationError_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("CoreLowPower_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertCoreLowPower_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertCoreLowPower_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertCoreLowPower_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertCoreLowPower_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertCoreLowPower_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("SecurityBreach_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertSecurityBreach_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertSecurityBreach_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertSecurityBreach_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertSecurityBreach_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertSecurityBreach_FunctionCheck");
                    }
                }
                item = _DeviceWidget.GetItem("SensorTransmitterCommunicationError_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertSensorTransmitterCommunicationError_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertSensorTransmitterCommunicationError_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertSensorTransmitterCommunicationError_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertSensorTransmitterCommunicationError_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertSensorTransmitterCommunicationError_FunctionCheck");
                    }
                }
                item = _DeviceWidget.GetItem("TubeNotFull_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertTubeNotFull_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertTubeNotFull_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertTubeNotFull_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertTubeNotFull_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertTubeNotFull_FunctionCheck");
                    }
                }

                // The item key here lacks the final e that the published state names carry. Both
                // strings are passed exactly as written, so change each one only to match its own
                // lookup.
                item = _DeviceWidget.GetItem("ExtremePrimaryPurposVariable_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertExtremePrimaryPurposeVariable_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertExtremePrimaryPurposeVariable_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertExtremePrimaryPurposeVariable_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertExtremePrimaryPurposeVariable_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertExtremePrimaryPurposeVariable_FunctionCheck");
                    }
                }
                item = _DeviceWidget.GetItem("ConcentrationMeasurementError_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertConcentrationMeasurementError_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertConcentrationMeasurementError_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertConcentrationMeasurementError_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertConcentrationMeasurementError_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertConcentrationMeasurementError_FunctionCheck");
                    }
                }

                // The item key spells Flowmeter, while the state names spell FlowMeter. Each
                // string is passed as written.
                item = _DeviceWidget.GetItem("FlowmeterInitializing_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertFlowMeterInitializing_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertFlowMeterInitializing_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertFlowMeterInitializing_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertFlowMeterInitializing_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertFlowMeterInitializing_FunctionCheck");
                    }
                }
                // The item key says FunctionalCheck, while the state names say FunctionCheck. Keep
                // each spelling as it is.
                item = _DeviceWidget.GetItem("FunctionalCheckInProgress_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckInProgress_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckInProgress_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckInProgress_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckInProgress_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckInProgress_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("SensorBeingSimulated_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertSensorBeingSimulated_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertSensorBeingSimulated_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertSensorBeingSimulated_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertSensorBeingSimulated_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertSensorBeingSimulated_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("OutputFixed_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertOutputFixed_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertOutputFixed_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertOutputFixed_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertOutputFixed_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertOutputFixed_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("DriveOverRange_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertDriveOverRange_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertDriveOverRange_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertDriveOverRange_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertDriveOverRange_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertDriveOverRange_FunctionCheck");
                    }
                }

                // The item key is ProcessAberration, while the state names use ProcessAbrration.
                // The two strings are separate lookups.
                item = _DeviceWidget.GetItem("ProcessAberration_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertProcessAbrration_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertProcessAbrration_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertProcessAbrration_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertProcessAbrration_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertProcessAbrration_FunctionCheck");
                    }
                }

                // The item key contains an X that the state names leave out. Both are used exactly
                // as written.
                item = _DeviceWidget.GetItem("DiscreteEventXActive_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertDiscreteEventActive_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertDiscreteEventActive_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertDiscreteEventActive_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertDiscreteEventActive_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertDiscreteEventActive_FunctionCheck");
                    }
                }

                item = _DeviceWidget.GetItem("OutputSaturated_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertOutputSaturated_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertOutputSaturated_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertOutputSaturated_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertOutputSaturated_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertOutputSaturated_FunctionCheck");
                    }
                }


                item = _DeviceWidget.GetItem("ElectronicsWarning_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsWarning_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsWarning_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsWarning_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertElectronicsWarning_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertElectronicsWarning_FunctionCheck");
                    }
                }


                item = _DeviceWidget.GetItem("FunctionCheckFailed_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckFailed_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckFailed_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckFailed_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckFailed_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertFunctionCheckFailed_FunctionCheck");
                    }
                }

                // Last alert in the pass. To add an alert, add a block with its severity item and
                // five state names in the same pattern. ShowHideGroup needs no change, because it
                // counts visible check boxes rather than alerts.
                item = _DeviceWidget.GetItem("DataLossPossible_Severity");
                if (item != null && item.DeviceValue != null)
                {
                    if (Convert.ToInt16(item.DeviceValue) == 0)
                    {
                        _DeviceWidget.PublishState("AlertDataLossPossible_Ignore");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 1)
                    {
                        _DeviceWidget.PublishState("AlertDataLossPossible_Maintenance");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 3)
                    {
                        _DeviceWidget.PublishState("AlertDataLossPossible_Failure");
                    }
                    else if (Convert.ToInt16(item.DeviceValue) == 4)
                    {
                        _DeviceWidget.PublishState("AlertDataLossPossible_OutofSpecification");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("AlertDataLossPossible_FunctionCheck");
                    }
                }
            }
        }
    }
}
