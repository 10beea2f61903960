using System;
using ProLink.Core;
using ProLink.Core.Client;
using System.Collections.Generic;

namespace GALRAVIO.Device
{
    /// <summary>
    /// provides way to handle ethernet connection ip address feature.
    /// </summary>
    public class EthernetConnectionFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// Defaults to 0, which reads as EtherNet/IP until the first PrimaryProtocol value arrives.
        /// </summary>
        private int _busType;

        #region IFeature properties
        /// <summary>
        /// Gets or sets the value for OldValueDic property.
        /// </summary>

        public Dictionary<string, object> OldValueDic { get; set; }

        /// <summary>
        /// Gets or sets the value for CurrentValueDic property.
        /// </summary>
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion  IFeature properties

        /// <summary>
        /// Initializes a new instance of the <see cref="EthernetConnectionFeature"/> class.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="device">The device.</param>
        public EthernetConnectionFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        private void Initialize()
        {
            AddMonitoredItem("PrimaryProtocol", "FeatureKeyCode", true);
        }

        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            if (itemValueCollection.Contains("PrimaryProtocol"))
            {
                // The value is converted to ushort first and then widened to int.
                _busType = Convert.ToUInt16(itemValueCollection["PrimaryProtocol"].Value);
            }
        }

        /// <summary>
        /// Determines whether the specified name is feature enabled.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <returns>True if the feature is enabled</returns>
        public bool IsFeatureEnabled(string name)
        {
            bool isEnabled = false;
            // Each feature name maps to one protocol code: 0 for EtherNet/IP, 1 for Modbus TCP and
            // 2 for PROFINET. Unknown names return false.
            switch (name)
            {
                case "IsEthernetIPConnectionFeature":
                    isEnabled = _busType == 0;
                    break;
                case "IsModbusTCPConnectionFeature":
                    isEnabled = _busType == 1;
                    break;
                case "IsProfinetConnectionFeature":
                    isEnabled = _busType == 2;
                    break;
            }
            return isEnabled;
        }
    }
}
