/*
 * Decides which input-status fields a Gen5 device shows and whether the widget appears at all.
 * After the base subscription step, and only when the device is not offline, UpdateLayout sets
 * each field to visible or hidden. It decides from the device's enabled features, its type code
 * and one widget value. ShowHideWidget then shows the widget only if some subscribed item's
 * control ended up visible. The order matters, because ShowHideWidget reads the visibility that
 * UpdateLayout has just set, and every field gets an explicit state on each pass.
 */
using System;
using System.Data.SqlClient;
using System.Windows.Forms;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.MessageBox;
using System.Windows;
using System.Linq.Expressions;
using NLog;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Input-status layout for Gen5 devices. On the Gen5 MVD type, a channel B discrete input also
    /// counts as discrete input 1.
    /// </summary>
    class Gen5InputScreenMediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// This is compared with Device.Identity.DeviceTypeCode in UpdateLayout. Only this type
        /// lets channel B discrete input show discrete input 1.
        /// </summary>
        private const int Gen5MvdDeviceTypeCode = 76;

        public Gen5InputScreenMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition): base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // When the device is offline, neither step runs, so the fields and the widget keep the
            // visibility they already had.
            if (this.Device.DataSource.GetCommunicationStatus() != CommunicationMode.Offline)
            {
                UpdateLayout();
                // This must follow UpdateLayout, because it judges the widget from the control
                // visibility set there.
                ShowHideWidget(eventArgs);
            }
        }

        /// <summary>
        /// Value changes only pass to the base. The layout is recomputed after subscription, not on
        /// each new value.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

        public void UpdateLayout()
        {
            // For example, with channel C discrete input off, type code 76 with channel B discrete
            // input on shows the field. Any other type code with only channel B on hides it.
            if (Device.IsFeatureEnabled(Feature.IsChannelCDiscreteInput) || (Device.Identity.DeviceTypeCode == Gen5MvdDeviceTypeCode && Device.IsFeatureEnabled(Feature.IsChannelBDiscreteInput)))
            {
                this.ShoworHideitem("0_DiscreteInput1Status", true);
            }
            else
            {
                this.ShoworHideitem("0_DiscreteInput1Status", false);
            }
            if (Device.IsFeatureEnabled(Feature.IsChannelDSecondaryDiscreteInput))
            {
                this.ShoworHideitem("1_DiscreteInput2Status", true);
            }
            else
            {
                this.ShoworHideitem("1_DiscreteInput2Status", false);
            }
            // Frequency input is shown only on non-HART devices.
            if (Device.IsFeatureEnabled(Feature.IsChannelDFrequencyInput) && !Device.IsFeatureEnabled(Feature.IsHart))
            {
                this.ShoworHideitem("FrequencyInputMeasuredFrequency", true);
            }
            else
            {

                {
                    this.ShoworHideitem("FrequencyInputMeasuredFrequency", false);
                }
            }
            if (Device.IsFeatureEnabled(Feature.IsChannelDPrimaryInput))
            {
                this.ShoworHideitem("mAIActualCurrentBeingMeasured", true);
            }
            else
            {
                this.ShoworHideitem("mAIActualCurrentBeingMeasured", false);
            }

            // External water-cut data needs a phase-advisor or wet-gas feature together with the
            // enable item set to true. A missing or null enable item counts as false.
            DataItem EnableExtWater = _DeviceWidget.GetItem("ExternalWaterCutInput");
            bool EnableExtWaterVal = false;
            if (EnableExtWater != null)
            {
                if (EnableExtWater.Value != null)
                {
                    // Convert.ToBoolean treats a nonzero number as true and parses only "True" or
                    // "False" text. Other strings, or types it cannot convert, throw, and nothing
                    // in this method catches that.
                    EnableExtWaterVal = Convert.ToBoolean(EnableExtWater.Value);
                }
            }

            // For example, wet gas enabled with ExternalWaterCutInput true shows the data. The
            // same device with that input false hides it.
            if ((Device.IsFeatureSetMatch("IsNOCPhaseAdvisorFeature Or IsTMRPhaseAdvisorFeature") || Device.IsFeatureEnabled("IsWetGasFeatureEnabled")) && EnableExtWaterVal)
            {
                this.ShoworHideitem("ExternalWaterCutData", true);
            }
            else
            {
                this.ShoworHideitem("ExternalWaterCutData", false);
            }

        }

        /// <summary>
        /// Same rule as the other input screen: hide the whole widget when no subscribed control is
        /// visible.
        /// </summary>
        private void ShowHideWidget(SubscriptionEvent eventArgs)
        {
            bool widgetvisibility = false;
            if (eventArgs.ItemValueResultCollection.Count > 0)
            {
                foreach (ItemValueResult itemValue in eventArgs.ItemValueResultCollection)
                {
                    // Items without a control on this widget are skipped, so they cannot keep the
                    // widget visible.
                    if (_DeviceWidget.GetControl(itemValue.Name) != null)
                    {
                        if (_DeviceWidget.GetControl(itemValue.Name).Visible)
                            widgetvisibility = true;
                    }
                }
            }
            if (widgetvisibility)
            {
                this._DeviceWidget.Widget.ShowWidget();
            }
            else
                this._DeviceWidget.Widget.HideWidget();
        }
    }
}
