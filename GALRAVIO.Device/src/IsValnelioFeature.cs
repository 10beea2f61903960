/*
 * Determines once, in InitializeFeature, whether the device has the type and board combination
 * checked here, and returns that result for every IsFeatureEnabled call. No items are monitored,
 * so the flag changes only when InitializeFeature runs.
 */
using ProLink.Core.Client;
using ProLink.Core;

namespace GALRAVIO.Device
{
    public class IsValnelioFeature : FeatureBase, IFeature
    {
        #region Variable Members
        /// <summary>
        /// Starts false and is set only by InitializeFeature.
        /// </summary>
        bool isValnelioConnected = false;
        #endregion Variable Members

        #region Properties
        /// <summary>
        /// IsValnelioFeature base class features
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> OldValueDic
        {
            get;
            set;
        }

        /// <summary>
        /// IsValnelioFeature base class features
        /// </summary>
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic
        {
            get;
            set;
        }
        #endregion Properties

        #region Constructor
        /// <summary>
        /// IsValnelioFeature constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public IsValnelioFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
        }
        #endregion Constructor

        /// <summary>
        /// The base initialization runs first, then the identity of the device is checked.
        /// </summary>
        public override void InitializeFeature()
        {
            base.InitializeFeature();
            // Device type 42 or 41 and board type 24 are all required. Example: type 41 with board
            // 23 stays false.
            if (_Device.Identity.DeviceTypeCode == 42 || _Device.Identity.DeviceTypeCode == 41)
            {
                if (_Device.Identity.BoardType == 24)
                {
                    isValnelioConnected = true;
                }
            }
        }

        #region IFeature Members
        /// <summary>
        /// IsFeatureEnabled
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsFeatureEnabled(string name)
        {
            return isValnelioConnected;
        }
        #endregion
    }
}
