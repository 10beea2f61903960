/*
 * Reports whether the device's EnableCompressibilityCalculation item currently reads as "0". It
 * rereads the device on every query and caches the outcome in dataEnable. The constructor and
 * Initialize both run the same read, so construction performs two device reads before any query.
 */
using ProLink.Core.Client;

namespace ProLink.Density
{
    public class DisableBaseCalculationFeature : FeatureBase, IFeature
    {
        /// <summary>
        /// Result of the last read. It starts false and keeps its previous value whenever a read
        /// yields null.
        /// </summary>
        bool dataEnable = false;
        public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }

        public DisableBaseCalculationFeature(string value, ClientNDDADevice device)
            : base(value, device)
        {
            DisableBaseCalculation();
            Initialize();
        }

        #region Methods
        bool DisableBaseCalculation()
        {
            //read value of datamatrix.Criteria for calculation purpose, it is a zero when it is disabled in device
            object deviceData = null;
            // The status returned by Read is not checked; only whether the out value came back
            // null decides what happens next.
            _Device.Read("EnableCompressibilityCalculation", out deviceData);
            if (deviceData != null)
            {
                // The check compares text, so a raw value of 0 gives "0" and true, while 1 or any
                // other value gives false.
                if (deviceData.ToString() == "0")
                {
                    dataEnable = true;
                }
                else
                {
                    dataEnable = false;
                }
            }
            return dataEnable;
        }


        private void Initialize()
        {
            DisableBaseCalculation();
        }

        /// <summary>
        /// The name argument is not used; the answer always comes from a fresh device read.
        /// </summary>
        public bool IsFeatureEnabled(string name)
        {
            DisableBaseCalculation();
            return dataEnable;
        }
        #endregion
    }
}
