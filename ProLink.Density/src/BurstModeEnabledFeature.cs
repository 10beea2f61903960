/*
 * Keeps the three burst message control values for a device and answers visibility queries from
 * them. The constructor loads each value through Initialize, using the load-time cached results or
 * a typed device read. It then attaches a change handler to each control's value container, so
 * later device changes overwrite the stored field. IsFeatureEnabled compares the three fields to 1
 * to answer both per-message names and the aggregate burst-mode name.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
namespace ProLink.Density
{
    /// <summary>
    /// Tracks the three burst message controls and answers per-message and any-message visibility
    /// queries.
    /// </summary>
    public class BurstModeEnabledFeature : FeatureBase, IFeature
    {
        #region Properties
        public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
        /// <summary>
        /// Holds the value of BurstControlIndex0; the value 1 marks message one as enabled in
        /// IsFeatureEnabled.
        /// </summary>
        private int _burstMessage1;
        private int _burstMessage2;
        private int _burstMessage3;
        #endregion

        #region Constructor
        public BurstModeEnabledFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            // Initial values are read before the change handlers are attached, so a change
            // arriving between the read and the hookup is not seen.
            Initialize();
            var container1 = _Device.GetOrCreateValueContainer("BurstControlIndex0");
            // When no container is returned, no handler is attached, so this field keeps its
            // Initialize value for the life of the object.
            if (container1 != null)
            {
                container1.ValueChanged += BurstMessage1container_ValueChanged;
            }
            var container2 = _Device.GetOrCreateValueContainer("BurstControlIndex1");
            if (container2 != null)
            {
                container2.ValueChanged += BurstMessage2container_ValueChanged;
            }
            var container3 = _Device.GetOrCreateValueContainer("BurstControlIndex2");
            if (container3 != null)
            {
                container3.ValueChanged += BurstMessage3container_ValueChanged;
            }

        }

        /// <summary>
        /// No null check here, unlike the initial read; the handler converts whatever value is
        /// delivered.
        /// </summary>
        private void BurstMessage1container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            // A null value converts to 0, which reads as disabled. A value outside the Int16 range
            // throws OverflowException, although Initialize accepts any Int32.
            _burstMessage1 = Convert.ToInt16(args.Value);
        }

        private void BurstMessage2container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            _burstMessage2 = Convert.ToInt16(args.Value);
        }

        private void BurstMessage3container_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            _burstMessage3 = Convert.ToInt16(args.Value);
        }
        #endregion

        #region Methods
        /// <summary>
        /// Each index uses the load-time cached value when present and non-null, otherwise a typed
        /// device read.
        /// </summary>
        private void Initialize()
        {
            // The conditions are evaluated left to right, so the indexer is used only when the
            // collection exists and contains the key.
            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("BurstControlIndex0")
                                && _Device.DataSource.ReadonLoadValueResultCollection["BurstControlIndex0"].Value != null)
            {
                _burstMessage1 = Convert.ToInt32(_Device.DataSource.ReadonLoadValueResultCollection["BurstControlIndex0"].Value);
            }
            else
            {
                // This read runs when the collection is null, lacks the key, or holds a null value
                // for it.
                _burstMessage1 = _Device.ReadValue<int>("BurstControlIndex0");
            }

            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("BurstControlIndex1")
                   && _Device.DataSource.ReadonLoadValueResultCollection["BurstControlIndex1"].Value != null)
            {
                _burstMessage2 = Convert.ToInt32(_Device.DataSource.ReadonLoadValueResultCollection["BurstControlIndex1"].Value);
            }
            else
            {
                _burstMessage2 = _Device.ReadValue<int>("BurstControlIndex1");
            }

            if (_Device.DataSource.ReadonLoadValueResultCollection != null && _Device.DataSource.ReadonLoadValueResultCollection.Contains("BurstControlIndex2")
                  && _Device.DataSource.ReadonLoadValueResultCollection["BurstControlIndex2"].Value != null)
            {
                _burstMessage3 = Convert.ToInt32(_Device.DataSource.ReadonLoadValueResultCollection["BurstControlIndex2"].Value);
            }
            else
            {
                _burstMessage3 = _Device.ReadValue<int>("BurstControlIndex2");
            }

        }

        /// <summary>
        /// returns burstmode is visible
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            // A per-message name is true only when its own control equals 1.
            if ((name == "IsBurstMessageOneEnabled" && _burstMessage1 == 1) || (name == "IsBurstMessageTwoEnabled" && _burstMessage2 == 1) || (name == "IsBurstMessageThreeEnabled" && _burstMessage3 == 1))
            {
                return true;
            }
            else if (name == "IsBurstModeEnabled")
            {
                // This aggregate check is true when any control equals 1. For example, controls 0,
                // 2 and 1 give true through the third control.
                if (_burstMessage1 == 1 || _burstMessage2 == 1 || _burstMessage3 == 1)
                {
                    return true;
                }
            }
            // Unknown names, and per-message names whose control is not 1 (for example 2), reach
            // this line and return false.
            return false;
        }
        #endregion
    }
}
