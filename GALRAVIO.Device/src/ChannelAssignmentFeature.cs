/*
 * Tracks which output-channel roles are active by comparing each channel's type-assignment value,
 * as read from the device, with the value each feature name expects. Initialize fills two lookup
 * tables: feature name to channel tag, and feature name to expected value. It also registers each
 * defined channel tag for monitoring. Change notifications flow through
 * OnMonitoredItemValueChanged into UpdateChannelValues, which caches the actual integer per tag.
 * IsFeatureEnabled then matches a name against that cache. Nothing is set up in the constructor,
 * so every name reports false until InitializeFeature has run and a first value has arrived.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using NLog;

namespace GALRAVIO.Device
{
    public class ChannelAssignmentFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// The four channel type-assignment tags. Initialize uses them to pick what to monitor, and
        /// UpdateChannelValues uses them to pick which incoming values to cache.
        /// </summary>
        private readonly string[] Channels = new string[] { "OutputChannelATypeAssignment", "OutputChannelBTypeAssignment", "OutputChannelCTypeAssignment",
                                          "OutputChannelDTypeAssignment" };

        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Map feature name with channel tag
        /// </summary>
        private readonly Dictionary<string, string> _ChannelFeatureDic = new Dictionary<string, string>();
        /// <summary>
        /// Map feature name with tag value
        /// </summary>
        private readonly Dictionary<string, int> _ChannelValueDic = new Dictionary<string, int>();
        /// <summary>
        /// Actual Tag value form device
        /// </summary>
        private readonly Dictionary<string, int> _ChannelActualValueDic = new Dictionary<string, int>();

        /// <summary>
        /// Logger to log message
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public ChannelAssignmentFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        /// <summary>
        /// Initialize.
        /// </summary>
        public override void InitializeFeature()
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so this may run only once
            // per instance. A second InitializeFeature call would fail on the first Add.
            Initialize();
        }

        /// <summary>
        /// Initializes myself
        /// </summary>
        private void Initialize()
        {
            // The key must be the same with feature definition in device features
            _ChannelFeatureDic.Add("ChannelAPrimarymAOutput", "OutputChannelATypeAssignment");
            _ChannelFeatureDic.Add("ChannelBDiscreteOutput", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("ChannelCDiscreteOutput", "OutputChannelCTypeAssignment");
            // Several feature names share one channel tag and differ only in the expected value in
            // _ChannelValueDic. For example, ChannelBFrequency (1) and ChannelBDiscreteOutput (4)
            // both read OutputChannelBTypeAssignment.
            _ChannelFeatureDic.Add("ChannelBFrequency", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("ChannelCFrequency", "OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("ChannelBDiscreteInput", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("ChannelBFixMilliamp2", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("ChannelCDiscreteInput", "OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("ChannelBSecondaryOutput", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("ChannelCSecondaryOutput", "OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("ChannelBSecondaryFrequencyOutput", "OutputChannelBTypeAssignment");
            _ChannelFeatureDic.Add("ChannelCTertiaryOutput", "OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("ChannelCSecondaryDiscreteOutput", "OutputChannelCTypeAssignment");
            _ChannelFeatureDic.Add("ChannelDPrimaryInput", "OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("ChannelDTertiaryDiscreteOutput", "OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("ChannelDSecondaryDiscreteInput", "OutputChannelDTypeAssignment");
            _ChannelFeatureDic.Add("ChannelDFrequencyInput", "OutputChannelDTypeAssignment");

            _ChannelFeatureDic.Add("ChannelDSecondaryFrequencyOutput", "OutputChannelDTypeAssignment");

            // Every key added to _ChannelFeatureDic must also be added here. Once the first lookup
            // succeeds, IsFeatureEnabled indexes this dictionary directly, and a missing key would
            // throw KeyNotFoundException.
            _ChannelValueDic.Add("ChannelAPrimarymAOutput", 0);
            _ChannelValueDic.Add("ChannelBDiscreteOutput", 4);
            _ChannelValueDic.Add("ChannelCDiscreteOutput", 4);
            _ChannelValueDic.Add("ChannelBFrequency", 1);
            _ChannelValueDic.Add("ChannelBSecondaryFrequencyOutput", 10);
            _ChannelValueDic.Add("ChannelCFrequency", 1);
            _ChannelValueDic.Add("ChannelBDiscreteInput", 5);
            _ChannelValueDic.Add("ChannelBFixMilliamp2", 3);
            _ChannelValueDic.Add("ChannelCDiscreteInput", 5);
            _ChannelValueDic.Add("ChannelBSecondaryOutput", 3);
            _ChannelValueDic.Add("ChannelCSecondaryOutput", 3);
            _ChannelValueDic.Add("ChannelCTertiaryOutput", 9);
            _ChannelValueDic.Add("ChannelCSecondaryDiscreteOutput", 11);
            _ChannelValueDic.Add("ChannelDPrimaryInput", 7);
            _ChannelValueDic.Add("ChannelDTertiaryDiscreteOutput", 12);
            _ChannelValueDic.Add("ChannelDSecondaryDiscreteInput", 13);
            _ChannelValueDic.Add("ChannelDFrequencyInput", 14);
            _ChannelValueDic.Add("ChannelDSecondaryFrequencyOutput", 10);

            _ChannelFeatureDic.Add("ChannelCFrequencyInput", "OutputChannelCTypeAssignment");
            _ChannelValueDic.Add("ChannelCFrequencyInput", 14);

            // Device-type-specific names are added in pairs to both dictionaries. On other device
            // types the name is absent, so IsFeatureEnabled returns false for it.
            if (_Device.Identity.DeviceTypeCode == 71)
            {
                _ChannelFeatureDic.Add("ChannelDSecondaryDiscreteOutput", "OutputChannelDTypeAssignment");
                _ChannelValueDic.Add("ChannelDSecondaryDiscreteOutput", 11);
            }

            if (_Device.Identity.DeviceTypeCode == 75 || _Device.Identity.DeviceTypeCode == 76 ||
                _Device.Identity.DeviceTypeCode == 79 || _Device.Identity.DeviceTypeCode == 82)
            {
                _ChannelFeatureDic.Add("ChannelBFrequencyOutput", "OutputChannelBTypeAssignment");
                _ChannelValueDic.Add("ChannelBFrequencyOutput", 1);
            }
            if (_Device.Identity.DeviceTypeCode == 76 || _Device.Identity.DeviceTypeCode == 82)
            {
                _ChannelFeatureDic.Add("ChannelASecondaryFrequencyOutput", "OutputChannelATypeAssignment");
                _ChannelValueDic.Add("ChannelASecondaryFrequencyOutput", 10);

                _ChannelFeatureDic.Add("ChannelASecondaryDiscreteOutput", "OutputChannelATypeAssignment");
                _ChannelValueDic.Add("ChannelASecondaryDiscreteOutput", 11);
            }

            // A channel tag is monitored only if the device configuration defines it. An undefined
            // channel therefore never gets a cached value, and all its feature names report false.
            foreach (string tagName in Channels)
            {
                NDDADataItemDefinition dataItem = _Device.NDDADeviceConfiguration.GetDataItemTag(tagName);
                if (dataItem != null)
                {
                    // On device type code 78, channel B's tag is registered with its own tag name
                    // as the second argument instead of the shared "ChannelAssignment".
                    if (_Device.Identity.DeviceTypeCode == 78 && dataItem.Name == "OutputChannelBTypeAssignment")
                    {
                        AddMonitoredItem(tagName, "OutputChannelBTypeAssignment", true);
                    }
                    else
                    {
                        AddMonitoredItem(tagName, "ChannelAssignment", true);
                    }
                }
            }
        }

        /// <summary>
        /// Method to store the actual channel assignment values read from the device.
        /// </summary>
        /// <param name="resultCollection">featur datacollection</param>
        private void UpdateChannelValues(ItemValueCollection resultCollection)
        {
            foreach (string tagName in Channels)
            {
                // Only tags present in this change set are updated; the others keep their last
                // cached value.
                if (resultCollection.Contains(tagName))
                {
                    ItemValue iv = resultCollection[tagName];
                    try
                    {
                        // Convert.ToInt32 turns a null value into 0. A value it cannot convert is
                        // logged and skipped, leaving the earlier reading in place.
                        _ChannelActualValueDic[tagName] = Convert.ToInt32(iv.Value);
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured", ex);
                    }
                }
            }
        }

        public bool IsFeatureEnabled(string name)
        {
            bool isEnabled = false;
            // Both checks guard against exceptions: an unknown name, or a channel not yet read
            // from the device, yields false. Example: if channel B reads 1, ChannelBFrequency
            // (expects 1) is true and ChannelBDiscreteOutput (expects 4) is false.
            if (_ChannelFeatureDic.ContainsKey(name) && _ChannelActualValueDic.ContainsKey(_ChannelFeatureDic[name]))
            {
                isEnabled = (_ChannelActualValueDic[_ChannelFeatureDic[name]] == _ChannelValueDic[name]);
            }
            return isEnabled;
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Every monitored change refreshes the cached actual values that IsFeatureEnabled
            // compares against.
            UpdateChannelValues(itemValueCollection);
        }
    }
}
