/*
 * Applies device-type and interface rules to the channel power and channel B assignment items of
 * an output channel screen. After a read, AfterReadItems sets the power items by device type code,
 * and for codes 57 and 59 it also writes assignment 1 when the Batcher feature is off.
 * UserValueChanged re-applies the channel B power rule after every edit. DeviceValueChanged reacts
 * only to InterfaceType changes: it enables or disables the assignment item, attaches one of three
 * enumerations to it, and for interface 0 hides the Apply and Cancel controls.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.Core.UI;
using NLog;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator for Mass Monitor Output Channel screen.
    /// </summary>
    internal class ChannelsMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Assignment value compared with OutputChannelBTypeAssignment to gate ChannelBPower.
        /// </summary>
        private readonly int MA_SECONDARY_OUTPUT = 3;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Parameterized constructor defines the contract for the mediators
        /// </summary>
        /// <param name="name"></param>
        /// <param name="dataConfiguration"></param>
        /// <param name="widgetDefinition"></param>
        public ChannelsMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #region "Override Methods"

        /// <summary>
        /// After Subscribe Override method 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // Adds nothing to the base subscription handling.
            base.AfterSubscribe(sender, eventArgs);
        }

        /// <summary>
        /// After Read Items Override method 
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // For codes 57 and 59, ChannelBPower is disabled whatever the assignment is.
            if (Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 59) // 57-orionIS 59-orionMC
            {
                if (!Device.IsFeatureEnabled("Batcher"))
                {
                    // This write to the device happens on every read while Batcher is off.
                    Device.Write("OutputChannelBTypeAssignment", 1);
                }
                _DeviceWidget.DisableItem("ChannelBPower");
            }
            else
            {
                // For other types, ChannelBPower is disabled when the assignment equals 3.
                _DeviceWidget.DisableIfValueEqualsTo<int>("OutputChannelBTypeAssignment",MA_SECONDARY_OUTPUT, new string[] { "ChannelBPower" });
            }
            // ChannelAPower is enabled only for device type code 52; all other codes disable it.
            if (Device.Identity.DeviceTypeCode == 52)//MVD
            {
                _DeviceWidget.EnableItem("ChannelAPower");
            }
            else
            {
                _DeviceWidget.DisableItem("ChannelAPower");
            }
            EnumDataItem ChannelBAssignment = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;
        }

        /// <summary>
        /// User value changed Event Override method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // For codes 57 and 59 the method returns early, so the rule below never applies and
            // ChannelBPower stays disabled.
            base.UserValueChanged(sender, eventArgs);
            if (Device.Identity.DeviceTypeCode == 57 || Device.Identity.DeviceTypeCode == 59)
            {
                _DeviceWidget.DisableItem("ChannelBPower");
                return;
            }
 
            // Unlike the read-time rule, this enable-or-disable variant runs after every edit, so
            // it can also enable ChannelBPower when the assignment is not 3.
            _DeviceWidget.EnableOrDisableIfValueNotEqualsTo<int>("OutputChannelBTypeAssignment",MA_SECONDARY_OUTPUT, new string[] { "ChannelBPower" });
        }

        /// <summary>
        /// Device value changed Event Override method
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Any exception thrown while handling the change, for example from converting a
            // non-numeric value, is logged, and the remaining steps are skipped.
            try {
                // The Apply and Cancel controls are fetched up front; they are hidden only in the
                // interface 0 case.
                IProLinkControl LineSpeedResetControl = _DeviceWidget.GetControl("Apply");
                IProLinkControl DIgnoreErrorControl = _DeviceWidget.GetControl("Cancel");
                // Only InterfaceType changes are handled, and none while any of the three Orion
                // Viscomaster features is on.
                if (eventArgs.Item.Name == "InterfaceType" && !Device.IsFeatureEnabled("IsOrionViscomaster") && !Device.IsFeatureEnabled("IsOrionViscomasterDynamic") && !Device.IsFeatureEnabled("IsOrionViscDradatia"))
                {
                    // Convert.ToInt16 on null returns 0, so a null interface value disables the
                    // assignment here and again in the else branch below.
                    if (Convert.ToInt16(eventArgs.Item.Value) == 2 || Convert.ToInt16(eventArgs.Item.Value) == 0)
                    {
                        _DeviceWidget.DisableItem("OutputChannelBTypeAssignment");
                    }
                    else 
                    {
                        _DeviceWidget.EnableItem("OutputChannelBTypeAssignment");
                    }

                    if (eventArgs.Item.Value != null)
                    {
                        // Interface 1 maps to Enumeration1, 2 to Enumeration3 and 0 to
                        // Enumeration2; any other value attaches nothing, and the current
                        // enumeration stays.
                        int selectedValue = Convert.ToInt16(eventArgs.Item.Value);
                        EnumDataItem ChannelBAssignment = _DeviceWidget.GetItem("OutputChannelBTypeAssignment") as EnumDataItem;
                        if (selectedValue == 1)
                        {
                            EnumerationDefinition enumerationDef = Device.NDDADeviceConfiguration.GetEnumeration("ChannelBTypeEnumeration1");
                            ChannelBAssignment.AttachEnumeration(enumerationDef);
    
                        }
                        else if (selectedValue == 2)
                        {
                            EnumerationDefinition enumerationDef = Device.NDDADeviceConfiguration.GetEnumeration("ChannelBTypeEnumeration3");
                            ChannelBAssignment.AttachEnumeration(enumerationDef);
                        }
                        else if (selectedValue == 0)
                        {
                            EnumerationDefinition enumerationDef = Device.NDDADeviceConfiguration.GetEnumeration("ChannelBTypeEnumeration2");
                            ChannelBAssignment.AttachEnumeration(enumerationDef);
                            // This method hides these controls but never shows them again.
                            _DeviceWidget.HideControl(LineSpeedResetControl);
                            _DeviceWidget.HideControl(DIgnoreErrorControl);

                            // In simulation or offline mode, interface 0 also writes assignment 8
                            // to the device.
                            if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                            {
                                Device.Write("OutputChannelBTypeAssignment", 8);//stp
                            }
                        }
                    }
                    else
                    {
                        _DeviceWidget.DisableItem("OutputChannelBTypeAssignment");
                    }
                }
            }catch (Exception e) {
                log.Error("Exception Captured for Channel Screen", e);

            }

        }
        #endregion "Override Methods"
    }
}
