/*
 * Shows or hides the device's feature status controls and the "Features" group from the device's
 * feature state. A name-to-flag table is built once in the constructor. EnableFeatures runs after
 * subscription, after subscribe and on every device value change. For device type 40 it uses the
 * named "ED" and "API" feature checks; for any other type it reads the FeatureKeyCode bit mask and
 * tests each table entry. The _StatusControl field is reused as a scratch reference for whichever
 * control is being updated.
 */
using System.Collections.Generic;

using ProLink.Core;
using ProLink.Core.Client;
using GALRAVIO.Device;
using ProLink.Core.UI;
using ProLink.DeviceUI;


namespace ProLink.Density
{
    public class MeterInfoMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Keys are widget control names and values are the feature flags tested against
        /// FeatureKeyCode. Add throws on a duplicate key, so each name may be added only once.
        /// </summary>
        private readonly Dictionary<string, FeatureKey> _featureKeyCodeItems = new Dictionary<string, FeatureKey>();
        private IProLinkStatusControl _StatusControl;

        public MeterInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
           : base(name, dataConfiguration, widgetDefinition)
        { 
            _featureKeyCodeItems.Add("ConcentrationMeasurementFeature", FeatureKey.FK_ENHANCED_DENSITY);
            _featureKeyCodeItems.Add("PetroleumMeasurementFeature", FeatureKey.FK_API);
            _featureKeyCodeItems.Add("PIDFunctionBlock", FeatureKey.FK_PID_FUNCTION_BLOCK);
            _featureKeyCodeItems.Add("DiscreteBatchFeature", FeatureKey.FK_BATCHER);
            _featureKeyCodeItems.Add("MeterVerificationFeature", FeatureKey.FK_METER_VERIFY);
            _featureKeyCodeItems.Add("NOCFeature", FeatureKey.FK_NOC);
            _featureKeyCodeItems.Add("FrequencyInputOnlyFeature", FeatureKey.FK_FREQ_INPUT_ONLY);
            _featureKeyCodeItems.Add("TMRFeature", FeatureKey.FK_TRANSIENT_MIST_REMEDIATION);
            _featureKeyCodeItems.Add("CustodyTransferFeature", FeatureKey.FK_CUSTODY_TRANSFER);
            // The marine bunkering entry is added for device type 65 at software revision 78 or
            // later, or when the license service reports "VelledexService" valid.
            if (dataConfiguration != null && ((dataConfiguration.Context.Device as ProLink.Core.Device).Identity.DeviceTypeCode == 65 && (dataConfiguration.Context.Device as ProLink.Core.Device).Identity.SoftwareRevision >= 78) || dataConfiguration.Context.LicenseService.IsValid("VelledexService"))
            {
                AddMarineBunkeringFeature();
            }
        }

        /// <summary>
        /// Called only from the constructor, which keeps the key from being added twice.
        /// </summary>
        private void AddMarineBunkeringFeature()
        {
            _featureKeyCodeItems.Add("MarineBunkeringFeature", FeatureKey.FK_MARINE_BUNKERING);
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // Sets the initial visibility once the base subscription is in place.
            EnableFeatures();


        }
        private void EnableFeatures()
        {
            // Only becomes true when a control is actually shown, and it decides whether the
            // "Features" group is displayed.
            bool isFeatureEnabled = false;
            //For ED, API features the device value should be True instead of number.
            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 40)
            {
                bool EDenabled = Device.IsFeatureEnabled("ED");
                bool APIenabled = Device.IsFeatureEnabled("API");
                // A control that is missing from the widget is skipped, and it does not count as
                // an enabled feature.
                _StatusControl = (_DeviceWidget.GetControl("ConcentrationMeasurementFeatureForCP") as IProLinkStatusControl);
               
                    if (EDenabled == true)
                    {
                        if (_StatusControl != null)
                        {
                            _StatusControl.SetStatus("True");
                            _StatusControl.Visible = true;                                                
                            isFeatureEnabled = true;
                        }
                    }
                    else if (_StatusControl != null)
                    {
                        _StatusControl.Visible = false;
                    }
                    _StatusControl = (_DeviceWidget.GetControl("PetroleumMeasurementFeatureForCP") as IProLinkStatusControl);
                    if (APIenabled == true)
                    {
                        if (_StatusControl != null)
                        {
                            _StatusControl.SetStatus("True");
                            _StatusControl.Visible = true;
                            isFeatureEnabled = true;
                        }
                    }
                    else if (_StatusControl != null)
                    {
                        _StatusControl.Visible = false;
                    }
                if (isFeatureEnabled)
                    {
                        _DeviceWidget.ShowGroup("Features");
                    }
                    else
                    {
                        _DeviceWidget.HideGroup("Features");
                    }
            }
            else
            {
                object value=null;
                // The read is only attempted when the device configuration defines a
                // FeatureKeyCode tag; otherwise no control changes and the group is hidden below.
                if ((Device as ProLink.Core.Device).NDDADeviceConfiguration.GetDataItemTag("FeatureKeyCode") != null)
                {
                    Device.Read("FeatureKeyCode", out value);
                    
                    if (value != null)
                    {
                        uint featureKey = Device.ReadValue<uint>("FeatureKeyCode");
                        foreach (string featureControl in _featureKeyCodeItems.Keys)
                        {
                            FeatureKey featureControlKeyValue = _featureKeyCodeItems[featureControl];
                            _StatusControl = _DeviceWidget.GetControl(featureControl) as IProLinkStatusControl;

                            if (_StatusControl != null)
                            {
                                
                                // A control is shown only when all bits of its flag are set in the
                                // mask. For example, with a mask of 0b0110, a flag of 0b0010 gives
                                // 0b0010 and the control is shown, while a flag of 0b1000 gives 0
                                // and it is hidden.
                                if ((featureKey & (uint)featureControlKeyValue) == (uint)featureControlKeyValue)
                                {
                                    _StatusControl.SetStatus("True");
                                    // Restoring the previous value means a meter verification
                                    // control that is hidden here cannot by itself make the
                                    // "Features" group visible.
                                    bool wasFeatureEnabled = isFeatureEnabled;
                                    isFeatureEnabled = true;
                                    _StatusControl.Visible = true;
                                    // Meter verification is hidden unless an enhanced core or an 8XX is
                                    // connected, or the device is simulated or offline.
                                    if (featureControlKeyValue.ToString() == "FK_METER_VERIFY" && !Device.IsFeatureEnabled("IsEnhancedCoreConnected") && !Device.IsFeatureEnabled("Is8XX") && !Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                                    {
                                        _StatusControl.Visible = false;
                                        isFeatureEnabled = wasFeatureEnabled;
                                    }
                                }
                                else
                                {
                                    _StatusControl.Visible = false;
                                }
                            }
                        }

                    }
                }
            }

            // This step decides the group visibility for both branches. If the tag is absent or
            // the read returns null, the group stays hidden.
            if (isFeatureEnabled)
            {
                _DeviceWidget.ShowGroup("Features");
            }
            else
            {
                _DeviceWidget.HideGroup("Features");
            }
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Any device value change reruns the whole visibility pass, so the controls follow
            // changes to FeatureKeyCode.
            EnableFeatures();
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            EnableFeatures();
            var valueVariableName = string.Empty;
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }    
    }
}
