/*
 * Keeps the PVR page of a device widget in step with the device. It sets PVRApplicationStatus from
 * the EnableMVDTBR and EnableNOC flags, publishes PVREnabled or PVRDisabled from that status, and
 * publishes a checked or unchecked state for the shrinkage factor calculation item.
 * InitializeSubscription sets the starting values and, for one device type, picks which of two PVR
 * action controls is visible by software version. The change, read and subscribe handlers repeat
 * the same state rules, so the published state follows the items whether a value comes from a
 * device change, a read, a subscription or a user edit.
 */
namespace ProLink.DeviceUI
{
    using System;
    using System.Linq;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;

    internal class PVRConfigurationMediator : WidgetMediatorBase
    {

        public PVRConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            :base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            bool EnableMVDTBR = Device.ReadValue<bool>("EnableMVDTBR");
            bool EnableNOC = Device.ReadValue<bool>("EnableNOC");

            short SoftwareVersion = Device.ReadValue<short>("TransmitterSoftwareVersionNumber");


            // The fixed reference temperature is set to 60 on each initialization, whatever the
            // widget held before.
            _DeviceWidget.SetValue("PVR_FixedReferenceTemperature", Convert.ToInt32(60));

            // The status is 1 only when both flags are true; if either flag is false it is 0.
            if (EnableMVDTBR && EnableNOC)
            {
                _DeviceWidget.SetValue("PVRApplicationStatus", 1);
                _DeviceWidget.PublishState("PVREnabled");
            }
            else
            {
                _DeviceWidget.SetValue("PVRApplicationStatus", 0);
                _DeviceWidget.PublishState("PVRDisabled");
            }

            IProLinkControl PVR_3_95 = _DeviceWidget.GetControl("PVRAction_3_95");
            IProLinkControl PVR_GT3_95 = _DeviceWidget.GetControl("PVRActionGreaterThan3_95");

            // Only device type code 0x32 switches between the two controls; for other types their
            // visibility is left unchanged. The version is compared as a whole number: 396 or
            // above shows the greater-than control, and 395 or below shows the other one.
            if (Device.Identity.DeviceTypeCode == 0x32)
            {
                if (SoftwareVersion > 395)
                {
                    _DeviceWidget.HideControl(PVR_3_95);
                    _DeviceWidget.ShowControl(PVR_GT3_95);                    
                }
                else
                {
                    _DeviceWidget.ShowControl(PVR_3_95);
                    _DeviceWidget.HideControl(PVR_GT3_95);
                }
            }
        }

        #region Mediator Event Handlers

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Both flags are read again from the device instead of being taken from eventArgs, so
            // the status reflects both flags after either one changes.
            if (eventArgs.Item.Name == "EnableMVDTBR" || eventArgs.Item.Name == "EnableNOC")
            {
                DataItem dataItem = _DeviceWidget.GetItem("PVRApplicationStatus");

                bool EnableMVDTBR = Device.ReadValue<bool>("EnableMVDTBR");
                bool EnableNOC = Device.ReadValue<bool>("EnableNOC");

                // While the status item is marked hot, no value is set and no state is published,
                // so the value held in that item stays as it is.
                if (!dataItem.IsHot)
                {
                    if (EnableMVDTBR && EnableNOC)
                    {
                        _DeviceWidget.SetValue("PVRApplicationStatus", 1);
                        _DeviceWidget.PublishState("PVREnabled");
                    }
                    else
                    {
                        _DeviceWidget.SetValue("PVRApplicationStatus", 0);
                        _DeviceWidget.PublishState("PVRDisabled");
                    }
                }
            }


            // The item is read from the widget, and the publish is skipped when the item or its
            // value is null.
            if (eventArgs.Item.Name == "ShrinkageFactorCalculation_On")
            {
                DataItem dataItem = _DeviceWidget.GetItem("ShrinkageFactorCalculation_On");
                if (dataItem != null && dataItem.Value != null)
                {
                    if (Convert.ToBoolean(dataItem.Value))
                    {
                        _DeviceWidget.PublishState("ShrinkageFactorCalculationChecked");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("ShrinkageFactorCalculationUnChecked");
                    }
                }
            }

            // Only the text "1" publishes PVREnabled. Any other value, or a null item or value,
            // publishes PVRDisabled.
            if (eventArgs.Item.Name == "PVRApplicationStatus")
            {
                DataItem dataItem = _DeviceWidget.GetItem("PVRApplicationStatus");
                if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString() == "1")
                {
                    _DeviceWidget.PublishState("PVREnabled");
                }
                else
                {
                    _DeviceWidget.PublishState("PVRDisabled");
                }
            }
        }

        /// <summary>
        /// Runs after a read. Each block acts only when its item was part of the read, and it
        /// applies the same rules as DeviceValueChanged.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (eventArgs.ItemValueResultCollection.Contains("ShrinkageFactorCalculation_On"))
            {
                DataItem dataItem = _DeviceWidget.GetItem("ShrinkageFactorCalculation_On");
                if (dataItem != null && dataItem.Value != null)
                {
                    if (Convert.ToBoolean(dataItem.Value))
                    {
                        _DeviceWidget.PublishState("ShrinkageFactorCalculationChecked");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("ShrinkageFactorCalculationUnChecked");
                    }
                }
            }

            if (eventArgs.ItemValueResultCollection.Contains("PVRApplicationStatus"))
            {
                DataItem dataItem = _DeviceWidget.GetItem("PVRApplicationStatus");
                if (dataItem != null && dataItem.Value != null && dataItem.Value.ToString() == "1")
                {
                    _DeviceWidget.PublishState("PVREnabled");
                }
                else
                {
                    _DeviceWidget.PublishState("PVRDisabled");
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "PVRApplicationStatus")
            {
                DataItem dataItem = _DeviceWidget.GetItem("PVRApplicationStatus");

                // Unlike the other handlers, this one also accepts "True", so a boolean value from
                // the user's edit also publishes PVREnabled.
                if (dataItem.Value.ToString() == "1" || dataItem.Value.ToString() == "True")
                {
                    _DeviceWidget.PublishState("PVREnabled");
                }
                else
                {
                    _DeviceWidget.PublishState("PVRDisabled");
                }
            }
        }

        /// <summary>
        /// After subscribing, only the shrinkage factor state is published here; the PVR state is
        /// set in InitializeSubscription.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            if (eventArgs.ItemValueResultCollection.Contains("ShrinkageFactorCalculation_On"))
            {
                DataItem dataItem = _DeviceWidget.GetItem("ShrinkageFactorCalculation_On");
                if (dataItem != null && dataItem.Value != null)
                {
                    if (Convert.ToBoolean(dataItem.Value))
                    {
                        _DeviceWidget.PublishState("ShrinkageFactorCalculationChecked");
                    }
                    else
                    {
                        _DeviceWidget.PublishState("ShrinkageFactorCalculationUnChecked");
                    }
                }
            }
        }
        #endregion
    }
}
