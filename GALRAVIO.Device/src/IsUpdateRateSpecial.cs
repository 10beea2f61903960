using System;
using System.Collections.Generic;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Common;

namespace GALRAVIO.Device
{
    #region Indentify dateRate value
    /// <summary>
    /// Reports the feature only while the last monitored update rate is 2 or 100; any other rate
    /// hides it.
    /// </summary>
    public class IsUpdateRateSpecial : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Stays 0 until the first value arrives, so the feature is hidden before any read.
        /// </summary>
        ushort UpdateRate;
        #endregion Variable Members
        #region Properties
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="value">
        /// the string text of feature key
        /// </param>
        /// <param name="device">
        /// the instance of ClientNDDADevice
        /// </param>
        public IsUpdateRateSpecial(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion Constructor

        #region Private Function
        /// <summary>
        /// Stores the current update rate.
        /// </summary>
        /// <param name="itemValue">
        /// the current update rate in item value
        /// </param>
        private void IsSpecialSelected(ItemValue itemValue)
        {
            // Convert.ToUInt16 throws on a null-free value that is negative or above 65535, and
            // returns 0 for null.
            UpdateRate = Convert.ToUInt16(itemValue.Value);
        }

        /// <summary>
        /// Added Monitered item when initialize
        /// </summary>
        private void Initialize()
        {
            // Registering here in the constructor means changes start arriving as soon as the
            // handler exists.
            AddMonitoredItem("DSPBasicCalcUpdateRate", "FeatureKeyCode", true);
        }
        #endregion Private Function

        #region Public Function
        /// <summary>
        /// Called when feature show
        /// </summary>
        /// <param name="name">
        /// name of feature
        /// </param>
        /// <returns>
        /// true to show the feature
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            // The name argument is ignored; every tag bound to this handler gets the same answer.
            if (UpdateRate == 2 || UpdateRate == 100)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
        #endregion Public Function

        #region EventHandling
        /// <summary>
        /// When item event occurs, the relevant process will be triggered
        /// </summary>
        /// <param name="itemValueCollection">
        /// Current item value collection
        /// </param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // The indexer is used without a Contains check, unlike the other handlers, so the
            // collection is expected to carry this item on every change.
            IsSpecialSelected(itemValueCollection["DSPBasicCalcUpdateRate"]);
        }
        #endregion EventHandling
    }
    #endregion  Indentify dateRate value
    #region  Is Mass In Air Selected
    /// <summary>
    /// Mirrors a boolean device item as the visibility of the feature.
    /// </summary>
    public class IsMassInAirSelected : FeatureBase, IFeature
    {
        #region Variable Members
        private bool Visible;
        #endregion Variable Members
        #region Properties
        public Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        public Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// Constructor of the IsMassInAirSelected Class
        /// </summary>
        /// <param name="value">
        /// Current Feature Key
        /// </param>
        /// <param name="device">
        /// Current NDDA Device
        /// </param>
        public IsMassInAirSelected(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        #endregion Constructor

        #region Private Function
        /// <summary>
        /// Decide whether show feature or not
        /// </summary>
        /// <param name="itemValue">
        /// Current item value
        /// </param>
        private void MassInAirChecked(ItemValue itemValue)
        {
            // A null value leaves the previous visibility in place instead of hiding the feature.
            if (itemValue.Value != null)
            {
                Visible = Convert.ToBoolean(itemValue.Value);
            }
        }

        /// <summary>
        /// Add Monitored Item
        /// </summary>
        private void Initialize()
        {
            AddMonitoredItem("ShowMassAirFooterBunkerPrintTicket", "FeatureKeyCode", true);
        }
        #endregion Private Function

        #region Public Function
        /// <summary>
        /// Decide whether feature should be shown or not
        /// </summary>
        /// <param name="name">
        /// Tag in the design file
        /// </param>
        /// <returns>
        /// Whether feature would be shown or not
        /// </returns>
        public bool IsFeatureEnabled(string name)
        {
            return Visible;
        }
        #endregion Public Function

        #region EventHandling

        /// <summary>
        /// Event of Monitored Item Changed
        /// </summary>
        /// <param name="itemValueCollection">
        /// Event of itemValueCollection
        /// </param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Values for other items are ignored, so a change batch without this item leaves the
            // state untouched.
            if (itemValueCollection.Contains("ShowMassAirFooterBunkerPrintTicket"))
            {
                MassInAirChecked(itemValueCollection["ShowMassAirFooterBunkerPrintTicket"]);
            }
        }
        #endregion EventHandling
    }
    #endregion Is Mass In Air Selected
}
