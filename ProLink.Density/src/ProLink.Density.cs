/*
 * Decides, for a connected device, whether output, input, gas purity, density diagnostic,
 * viscosity range and CEQ number options apply, with one IFeature class per option answering
 * through IsFeatureEnabled. Some classes evaluate device feature-set expressions afresh on every
 * call. Others cache a device value kept current by a subscription, value container or monitored
 * item, and most of these also read it once at construction. SelectCalibrationRange instead
 * combines its constructor argument with a register read made on each call. The classes share no
 * fields, and FrequencyOutputSingleModeFeature asks the device for the two names that
 * FrequencyOutputModeFeature handles.
 */
using NLog;
using NLog.Targets;
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using System.Windows.Forms;
using GALRAVIO.Device;

namespace ProLink.Density
{
    #region Frequency Output Mode Features
    /// <summary>
    /// Check for if the infrastructure supports Frequency Output Mode and 
    /// CCC is configured as either "Frequency Output / Frequency Output" or "Frequency Output / Density"
    ///</summary>
    public class FrequencyOutputModeFeature : FeatureBase, IFeature
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// Holds the last mode received from the device. It starts at 0, so until a value arrives
        /// IsFeatureEnabled treats the mode as single.
        /// </summary>
        private int FrequencyOutputModeValue;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public FrequencyOutputModeFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {

        }

        public override void InitializeFeature()
        {
            base.InitializeFeature();
            // Base initialization runs first, then "FrequencyOutputMode" is registered with the
            // base class. The override below picks this item's value out of the collections it
            // receives.
            base.AddMonitoredItem("FrequencyOutputMode", "FeatureKeyCode", true);
        }

        protected override void OnMonitoredItemValueChanged(ProLink.Core.ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection != null)
            {
                if (itemValueCollection.Contains("FrequencyOutputMode"))
                {
                    if (itemValueCollection["FrequencyOutputMode"].Value != null)
                    {
                        uint flag;
                        // The TryParse result is not checked, so text that does not parse as an
                        // unsigned integer leaves flag at 0 and is stored as mode 0.
                        uint.TryParse(itemValueCollection["FrequencyOutputMode"].Value.ToString(), out flag);
                        try
                        {
                            // Convert.ToInt16 throws OverflowException for a flag above 32767. The
                            // catch logs it and the field keeps its previous mode.
                            FrequencyOutputModeValue = Convert.ToInt16(flag);
                        }
                        catch (Exception ex)
                        {
                            log.Error("SpecificFeatureConfiguration.cs :: FrequencyOutputModeFeature : OnMonitoredItemValueChanged() - " + ex.Message);
                        }
                    }
                }
            }
        }
        public bool IsFeatureEnabled(string name)
        {
            // The name parameter selects which check runs, and any name other than the two below
            // returns false.
            if (name == "IsFrequencyOutputsAssigned")
            {
                //if CCC is configured as either "Frequency Output / Frequency Output" or "Frequency Output / Density"
                if (_Device.IsFeatureSetMatch("IsChannelBSecondaryFrequencyOutput And IsChannelCFrequency")
                    || _Device.IsFeatureSetMatch("IsChannelDSecondaryFrequencyOutput And IsChannelCFrequency")
                    || _Device.IsFeatureSetMatch("IsChannelASecondaryFrequencyOutput And IsChannelBFrequencyOutput"))
                {
                    return true;
                }
            }
            // This uses the same three expressions as above, but only when the stored mode is 0.
            // Any other mode returns false for this name even if the channels match.
            if (name == "IsFrequencyOutputSingleModeAssigned")
            {
                //Used to select the FO mode
                if (FrequencyOutputModeValue == 0) // FO Mode is single
                {
                    //if CCC is configured as either "Frequency Output / Frequency Output" or "Frequency Output / Density"
                    if (_Device.IsFeatureSetMatch("IsChannelBSecondaryFrequencyOutput And IsChannelCFrequency")
                  || _Device.IsFeatureSetMatch("IsChannelDSecondaryFrequencyOutput And IsChannelCFrequency")
                  || _Device.IsFeatureSetMatch("IsChannelASecondaryFrequencyOutput And IsChannelBFrequencyOutput"))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
    }


    #endregion

    #region Discrete Output Features

    /// <summary>
    /// Check for if the transmitter supports the available Discrete Outputs and
    /// Channel D is configured as one of the setup options
    ///</summary>
    public class DiscreteOutputFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// These are the per-channel results of the last Initialize run, and IsFeatureEnabled
        /// returns true when any of them is set.
        /// </summary>
        private bool _channelBLicensed = false, _channelCLicensed = false, _channelDLicensed = false, _channelALicensed = false;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        public DiscreteOutputFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // The flags are computed once at construction, and IsFeatureEnabled recomputes them on
            // every call.
            Initialize();
        }

        private void Initialize()
        {
            // Devices with type code 71 are checked only for channel C and D, using different
            // expressions from the general path below. The early return leaves the channel A and B
            // flags untouched, so on this path they keep their earlier values, which start as
            // false from their initializers.
            if (_Device.Identity.DeviceTypeCode == 71)
            {
                if (_Device.IsFeatureSetMatch("ChannelCDiscreteOutput And IsChannelCLicensed"))
                {
                    _channelCLicensed = true;
                }
                else
                {
                    _channelCLicensed = false;
                }

                if (_Device.IsFeatureSetMatch("ChannelDSecondaryDiscreteOutput And IsChannelDLicensed"))
                {
                    _channelDLicensed = true;
                }
                else
                {
                    _channelDLicensed = false;
                }

                return;
            }

            // All other devices test the four channels independently. Each flag is overwritten on
            // every run, so a channel that stops matching is cleared.
            if (_Device.IsFeatureSetMatch("ChannelBDiscreteOutput And IsChannelBLicensed"))
            {
                _channelBLicensed = true;
            }
            else
            {
                _channelBLicensed = false;
            }

            if (_Device.IsFeatureSetMatch("ChannelCSecondaryDiscreteOutput And IsChannelCLicensed"))
            {
                _channelCLicensed = true;
            }
            else
            {
                _channelCLicensed = false;
            }

            if (_Device.IsFeatureSetMatch("ChannelDTertiaryDiscreteOutput And IsChannelDLicensed"))
            {
                _channelDLicensed = true;
            }
            else
            {
                _channelDLicensed = false;
            }

            if (_Device.IsFeatureSetMatch("ChannelASecondaryDiscreteOutput And IsChannelALicensed"))
            {
                _channelALicensed = true;
            }
            else
            {
                _channelALicensed = false;
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            // Re-evaluating before answering makes the result follow the device's current feature
            // set rather than its state at construction. The name argument is ignored, so every
            // name gets the same answer.
            Initialize();
            if (_channelBLicensed || _channelCLicensed || _channelDLicensed || _channelALicensed)
            {
                return true;
            }
            return false;
        }
    }

    #endregion

    #region Discrete Input Features

    /// <summary>
    /// Check for if the transmitter supports the available Discrete Inputs and
    /// Channel C or D is configured as one of the setup options
    ///</summary>
    public class DiscreteInputFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// These flags record the channel C and D discrete input matches from Initialize, and
        /// either one enables the feature.
        /// </summary>
        private bool _channelDDiscreteOutput = false, _channelCDiscreteOutput = false;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        public DiscreteInputFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            // Each expression pairs a channel's discrete input assignment with that channel's
            // license in a single And expression.
            if (_Device.IsFeatureSetMatch("ChannelCDiscreteInput And IsChannelCLicensed"))
            {
                _channelCDiscreteOutput = true;
            }
            else
            {
                _channelCDiscreteOutput = false;
            }

            if (_Device.IsFeatureSetMatch("ChannelDSecondaryDiscreteInput And IsChannelDLicensed"))
            {
                _channelDDiscreteOutput = true;
            }
            else
            {
                _channelDDiscreteOutput = false;
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            // The flags are recomputed on every call and do not depend on name, so all names get
            // the same current answer.
            Initialize();
            if (_channelCDiscreteOutput || _channelDDiscreteOutput)
            {
                return true;
            }
            return false;
        }
    }


    #endregion

    #region Frequency Output Features

    /// <summary>
    /// Enables when channel B or D matches its secondary frequency output expression together with
    /// its license.
    /// </summary>
    public class FrequencyOutputFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// These hold the results of the channel B and D checks, and either one enables the
        /// feature.
        /// </summary>
        private bool _channelBFrequencyOutput = false, _channelDFrequencyOutput = false;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        public FrequencyOutputFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            if (_Device.IsFeatureSetMatch("ChannelBSecondaryFrequencyOutput And IsChannelBLicensed"))
            {
                _channelBFrequencyOutput = true;
            }
            else
            {
                _channelBFrequencyOutput = false;
            }

            if (_Device.IsFeatureSetMatch("ChannelDSecondaryFrequencyOutput And IsChannelDLicensed"))
            {
                _channelDFrequencyOutput = true;
            }
            else
            {
                _channelDFrequencyOutput = false;
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            // As with the discrete features, the flags are evaluated fresh on each call and the
            // name is ignored.
            Initialize();
            if (_channelBFrequencyOutput || _channelDFrequencyOutput)
            {
                return true;
            }
            return false;
        }
    }


    /// <summary>
    /// Enables when a secondary frequency output is matched on channel A, B or D, unless the device
    /// reports frequency outputs assigned without single mode.
    /// </summary>
    public class FrequencyOutputSingleModeFeature : FeatureBase, IFeature
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// The field is fully rewritten by every IsFeatureEnabled call, so its initial true never
        /// reaches a caller.
        /// </summary>
        bool result = true;
        public FrequencyOutputSingleModeFeature(string value, ClientNDDADevice device) : base(value, device) { }
        public bool IsFeatureEnabled(string name)
        {
            // The first expression ORs the channel B and D secondary frequency outputs. Channel A
            // is tested by a separate expression whose name lacks the Is prefix. If none match,
            // the feature is off.
            if (_Device.IsFeatureSetMatch("IsChannelBSecondaryFrequencyOutput Or IsChannelDSecondaryFrequencyOutput")
               || (_Device.IsFeatureSetMatch("ChannelASecondaryFrequencyOutput")))
            {
                result = true;
                // With a frequency output present, the feature is off only when
                // "IsFrequencyOutputsAssigned" is true and "IsFrequencyOutputSingleModeAssigned"
                // is false. For example, assigned outputs with a stored mode of 1 give true and
                // false, so result becomes false.
                if (_Device.IsFeatureEnabled("IsFrequencyOutputsAssigned") && !_Device.IsFeatureEnabled("IsFrequencyOutputSingleModeAssigned"))
                {
                    result = false;
                }
            }
            else
            {
                result = false;
            }
            return result;
        }
    }
    #endregion

    #region Gas Purity Features


    /// <summary>
    /// Reports which of three gas purity names applies, based on a gas purity code cached from the
    /// device.
    /// </summary>
    public class GasPurityVariableFeature : FeatureBase, IFeature
    {
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        /// <summary>
        /// This is the last gas purity code seen. It is 0 until a value is read, and
        /// IsFeatureEnabled maps 0 to the specific gravity case.
        /// </summary>
        private int _GasPurity;
        private readonly DeviceDataChangeSubscription _Subscription;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public GasPurityVariableFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            // The item is added only when the configuration has a tag for it. Otherwise the
            // subscription stays empty, and the count check below skips subscribing, registration
            // and the initial read.
            if (device.NDDADeviceConfiguration.GetDataItemTag("GasPurityVariable") != null)
            {
                _Subscription.AddItem(new Item("GasPurityVariable"));
            }

            if (_Subscription.GetItems().Count > 0)
            {
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();
                _Subscription.PublishingInterval = 60;
                device.AddSubscription(_Subscription);
                // Initialize runs after subscribing, so the cached code starts from the load-time
                // or direct read rather than waiting for the first event.
                Initialize();
            }

            // The value container for the same item is hooked separately from the subscription,
            // even when the configuration has no tag. Changes delivered through it therefore also
            // update _GasPurity.
            var valueContainer = _Device.GetOrCreateValueContainer("GasPurityVariable");
            if (valueContainer != null)
            {
                valueContainer.ValueChanged += gasPurityVariableContainer_ValueChanged;
            }
        }

        private void gasPurityVariableContainer_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            if (args.Value != null)
            {
                try
                {
                    // Convert.ToInt16 throws for values outside the short range or that cannot
                    // convert. The failure is logged and the previous code is kept.
                    _GasPurity = Convert.ToInt16(args.Value);
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured-failed to convert 'GasPurityVariable' value to int in 'GasPurityVariableFeature' class ", ex);
                }
            }
        }

        /// <summary>
        /// This is the second update path, fed by the subscription. Both handlers write the same
        /// field, so whichever fires last wins.
        /// </summary>
        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null)
            {
                if (eventArgs.ItemValueResultCollection.Contains("GasPurityVariable"))
                {
                    ItemValueResult value = eventArgs.ItemValueResultCollection["GasPurityVariable"];
                    try
                    {
                        if (value.Value != null)
                        {
                            _GasPurity = Convert.ToInt16(value.Value);
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured-failed to convert 'GasPurityVariable' value to int in 'GasPurityVariableFeature' class ", ex);
                    }
                }
            }
        }

        private void Initialize()
        {
            object value = null;
            StatusCode ok = StatusCode.Good;
            // A value already read when the device was loaded is preferred, which avoids a device
            // read. Read is called only when that collection lacks a non-null value, and its
            // status code then decides whether the value is used.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("GasPurityVariable") &&_Device.DataSource.ReadonLoadValueResultCollection["GasPurityVariable"].Value != null)
            {
                value = (_Device.DataSource.ReadonLoadValueResultCollection)["GasPurityVariable"].Value;
            }
            else
            {
                ok = _Device.Read("GasPurityVariable", out value);
            }
            if (StatusCode.IsGood(ok) && value != null)
            {
                // This conversion has no catch of its own, so a conversion exception propagates to
                // the constructor's caller.
                _GasPurity = Convert.ToInt16(value);
            }

        }


        public bool IsFeatureEnabled(string name)
        {
            // When the device's "ED" feature is off, every name returns true regardless of the
            // stored code. The code-to-name mapping applies only when "ED" is on.
            if (!_Device.IsFeatureEnabled("ED"))
            {
                return true;
            }
            else if (name == "IsSpecificGravityGasPurityEnabled")
            {
                // Codes 0, 1 and 2 each enable exactly one of the three names. For example, code 1
                // makes only IsMolecularWeightGasPurityEnabled true. Any other code, or any other
                // name, falls through to false.
                if (_GasPurity == 0)
                {
                    return true;
                }
            }
            else if (name == "IsMolecularWeightGasPurityEnabled")
            {
                if (_GasPurity == 1)
                {
                    return true;
                }
            }
            else if (name == "IsRelativeDensityGasPurityEnabled")
            {
                if (_GasPurity == 2)
                {
                    return true;
                }
            }
            return false;
        }
    }

    #endregion

    #region  Density Features

    /// <summary>
    /// Mirrors the device's "EnableDiagnosticInputDensity" setting as a feature flag.
    /// </summary>
    public class IsDiagnosticInputDensityCoilEnabled : FeatureBase, IFeature
    {
        /// <summary>
        /// This cached state stays false until a read or a subscription event converts a value.
        /// </summary>
        private bool IsInputCoilEnabled;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        private readonly DeviceDataChangeSubscription _Subscription;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public IsDiagnosticInputDensityCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            // Setup follows the gas purity class but with a publishing interval of 10 and no value
            // container hook. Without a configured tag nothing is subscribed, the initial read is
            // skipped and the flag stays false.
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableDiagnosticInputDensity") != null)
            {
                _Subscription.AddItem(new Item("EnableDiagnosticInputDensity"));
            }

            if (_Subscription.GetItems().Count > 0)
            {
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();
                _Subscription.PublishingInterval = 10;
                device.AddSubscription(_Subscription);
                Initialize();
            }
        }

        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null)
            {
                if (eventArgs.ItemValueResultCollection.Contains("EnableDiagnosticInputDensity"))
                {
                    ItemValueResult value = eventArgs.ItemValueResultCollection["EnableDiagnosticInputDensity"];
                    try
                    {
                        if (value.Value != null)
                        {
                            // Convert.ToBoolean accepts booleans, numbers (nonzero gives true) and
                            // the strings "true" or "false" in any case. Other values throw, and
                            // the error is logged with the flag left unchanged.
                            IsInputCoilEnabled = Convert.ToBoolean(value.Value);
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured-failed to convert 'EnableDiagnosticInputDensity' value to boolean in 'IsInputCoilEnabled' class ", ex);
                    }
                }
            }
        }

        private void Initialize()
        {
            object value = null;
            StatusCode ok = StatusCode.Good;
            // As in the gas purity class, load-time values take precedence over a direct read. A
            // read with a bad status leaves the flag unchanged.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableDiagnosticInputDensity") && _Device.DataSource.ReadonLoadValueResultCollection["EnableDiagnosticInputDensity"].Value != null)
            {
                value = (_Device.DataSource.ReadonLoadValueResultCollection)["EnableDiagnosticInputDensity"].Value;
            }
            else
            {
                ok = _Device.Read("EnableDiagnosticInputDensity", out value);
            }
            if (StatusCode.IsGood(ok) && value != null)
            {
                IsInputCoilEnabled = Convert.ToBoolean(value);
            }

        }

        public bool IsFeatureEnabled(string name)
        {

            // This returns the cached flag without consulting the name argument.
            if (IsInputCoilEnabled)
            {
                return true;
            }
            return false;

        }
    }

    /// <summary>
    /// Mirrors the device's "EnableCalculatedDiagnosticDensity" setting the same way as the input
    /// density class.
    /// </summary>
    public class IsCalculatedDiagnosticDensityCoilEnabled : FeatureBase, IFeature
    {
        private bool IsCalculatedDensityCoilEnabled;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        private readonly DeviceDataChangeSubscription _Subscription;
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public IsCalculatedDiagnosticDensityCoilEnabled(string value, ClientNDDADevice device)
            : base(value, device)
        {
            _Subscription = new DeviceDataChangeSubscription(device);
            if (device.NDDADeviceConfiguration.GetDataItemTag("EnableCalculatedDiagnosticDensity") != null)
            {
                _Subscription.AddItem(new Item("EnableCalculatedDiagnosticDensity"));
            }

            // Subscribing, registering with the device and the initial read all happen only when
            // the configuration defines the tag.
            if (_Subscription.GetItems().Count > 0)
            {
                _Subscription.DeviceSubscriptionEvent += Subscription_DeviceSubscriptionEvent;
                _Subscription.Subscribe();
                _Subscription.PublishingInterval = 10;
                device.AddSubscription(_Subscription);
                Initialize();
            }
        }

        private void Subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (eventArgs != null && eventArgs.ItemValueResultCollection != null)
            {
                if (eventArgs.ItemValueResultCollection.Contains("EnableCalculatedDiagnosticDensity"))
                {
                    ItemValueResult value = eventArgs.ItemValueResultCollection["EnableCalculatedDiagnosticDensity"];
                    try
                    {
                        if (value.Value != null)
                        {
                            // The conversion rules match the input density class, and a failed
                            // conversion is logged with the previous state kept.
                            IsCalculatedDensityCoilEnabled = Convert.ToBoolean(value.Value);
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured-failed to convert 'EnableCalculatedDiagnosticDensity' value to boolean in 'IsCalculatedDensityCoilEnabled' class ", ex);
                    }
                }
            }
        }

        private void Initialize()
        {
            object value = null;
            StatusCode ok = StatusCode.Good;
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("EnableCalculatedDiagnosticDensity") && _Device.DataSource.ReadonLoadValueResultCollection["EnableCalculatedDiagnosticDensity"].Value != null)
            {
                value = (_Device.DataSource.ReadonLoadValueResultCollection)["EnableCalculatedDiagnosticDensity"].Value;
            }
            else
            {
                ok = _Device.Read("EnableCalculatedDiagnosticDensity", out value);
            }
            if (StatusCode.IsGood(ok) && value != null)
            {
                // The read-on-load collection is used before a direct device read. This conversion
                // is not wrapped in a try.
                IsCalculatedDensityCoilEnabled = Convert.ToBoolean(value);
            }

        }

        public bool IsFeatureEnabled(string name)
        {

            // The name is ignored, and the answer is the cached flag.
            if (IsCalculatedDensityCoilEnabled)
            {
                return true;
            }
            return false;

        }
    }
    #endregion

    #region Viscosity Features

    /// <summary>
    /// Enables when the calibrated range register matches the bit position or special code given as
    /// the feature value.
    /// </summary>
    public class SelectCalibrationRange : FeatureBase, IFeature
    {
        /// <summary>
        /// This is the result of the last CalibrateRange run. A case that sets nothing leaves its
        /// earlier value.
        /// </summary>
        bool range;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// This holds the bit position or code from the feature value. It is 0 when the value
        /// string is null, empty or whitespace.
        /// </summary>
        readonly short passedValue;
        public SelectCalibrationRange(string value, ClientNDDADevice device)
            : base(value, device)
        {
            if (!string.IsNullOrWhiteSpace(value))
            {
                // Convert.ToInt16 throws on text that is not a whole number in the short range, so
                // such a value fails construction.
                passedValue = Convert.ToInt16(value);
            }
            Initialize();
        }

        /// <summary>
        /// Builds the 16-character binary text of num with the most significant digit first.
        /// Remainders are appended least significant first, then the string is reversed and
        /// left-padded with '0'. For 6 this appends "011", reverses to "110" and pads to
        /// "0000000000000110". For 0 or a negative number the loop does not run and the result is
        /// sixteen zeros.
        /// </summary>
        private string GetBinary(int num)
        {
            string binaryNo = "";
            int i = 0;
            while (num >= 1)
            {
                i = num / 2;
                binaryNo = binaryNo + (num % 2);
                num = i;
            }
            string k = "";
            for (int j = binaryNo.Length - 1; j >= 0; j--)
            {
                k = k + binaryNo[j];
            }
            k = k.PadLeft(16, '0');
            return k;
        }

        private bool CalibrateRange()
        {
            // The register is read as a short on every call, so the result reflects its current
            // value.
            short value = _Device.ReadValue<short>("ViscosityCalibratedRange1");
            switch (value)
            {
                // For these five register values the answer depends only on passedValue. 15 or 14
                // gives true, 13 or 12 gives false, and any other passedValue leaves range as it
                // was.
                case 10:
                case 9:
                case 11:
                case 13:
                case 5:
                    if (passedValue == 15 || passedValue == 14)
                    {
                        range = true;
                    }
                    else if (passedValue == 13 || passedValue == 12)
                    {
                        range = false;
                    }
                    break;
                default:
                    // Index passedValue counts from the left of the 16-character string, so index
                    // 0 is bit 15 and index 15 is bit 0. Subtracting 48, the code of '0', turns
                    // the digit into 0 or 1. With value 6 and passedValue 14 the digit is '1', so
                    // range is true, and with 15 it is '0'. A passedValue outside 0 to 15 throws
                    // IndexOutOfRangeException.
                    if ((GetBinary(value)[passedValue] - 48) == 1)
                    {
                        range = true;
                    }
                    else
                    {
                        range = false;
                    }
                    break;
            }
            return range;
        }

        private void Initialize()
        {
            // The range check runs once at construction. Its return value is discarded because
            // CalibrateRange also stores the result in range.
            CalibrateRange();
        }


        public bool IsFeatureEnabled(string name)
        {
            // The register is re-read on every call so the answer tracks the device, and the name
            // is ignored.
            CalibrateRange();
            return range;
        }
    }


    #endregion



    #region CEQ Number

    /// <summary>
    ///Check for Pendulum Meter New Front End Bracket Brace
    /// </summary>
    public class IsETO32819 : FeatureBase, IFeature
    {
        /// <summary>
        /// This is true only while the last received CEQ number equals 32819, and false until one
        /// arrives.
        /// </summary>
        private bool IsETO32819Enabled;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsETO32819(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // The CEQ number is monitored only when the configuration defines the tag and the
            // device's "IsHart" feature is off. Otherwise the flag stays false.
            if (device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null && !_Device.IsFeatureEnabled("IsHart"))
            {
                Initialize();
            }
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber"))
            {
                if (itemValueCollection["CEQNumber"].Value != null)
                {
                    ushort ceqNumber;
                    // Text that does not parse as a ushort gives ceqNumber 0 and sets the flag to
                    // false. Each received value overwrites the flag, so a later non-matching
                    // value clears it.
                    ushort.TryParse(itemValueCollection["CEQNumber"].Value.ToString(), out ceqNumber);
                    IsETO32819Enabled = (ceqNumber == 32819) ? true : false;
                }
            }
        }

        private void Initialize()
        {
            // This registers CEQNumber with the base class, and the override above reads its
            // values from the collections it is handed.
            base.AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }

        public bool IsFeatureEnabled(string name)
        {
            // The name is ignored, and the cached match is returned.
            return IsETO32819Enabled;
        }
    }

    /// <summary>
    ///Check for Pendulum Meter New Front End no Bracket no Brace
    /// </summary>
    public class IsETO35595 : FeatureBase, IFeature
    {
        /// <summary>
        /// The scheme matches IsETO32819 but compares against 35595, which still fits in a ushort.
        /// </summary>
        private bool IsETO35595Enabled;
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }

        public IsETO35595(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // The same gating applies: there is no monitored item without the tag, or when
            // "IsHart" is on.
            if (device.NDDADeviceConfiguration.GetDataItemTag("CEQNumber") != null && !_Device.IsFeatureEnabled("IsHart"))
            {
                Initialize();
            }
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("CEQNumber"))
            {
                if (itemValueCollection["CEQNumber"].Value != null)
                {
                    ushort ceqNumber;
                    ushort.TryParse(itemValueCollection["CEQNumber"].Value.ToString(), out ceqNumber);
                    // A parse failure yields 0 and therefore false, as in the class above.
                    IsETO35595Enabled = (ceqNumber == 35595) ? true : false;
                }
            }
        }

        private void Initialize()
        {
            base.AddMonitoredItem("CEQNumber", "FeatureKeyCode", true);
        }

        public bool IsFeatureEnabled(string name)
        {
            // The cached match is returned regardless of name.
            return IsETO35595Enabled;
        }
    }
    #endregion CEQ Number
}
