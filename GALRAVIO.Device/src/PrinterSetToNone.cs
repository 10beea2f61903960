/*
 * Reports whether a non-HART device has its printer type code at 6. Initialize subscribes to
 * PrinterTypeCode only for non-HART devices, the change handler caches the comparison, and
 * IsFeatureEnabled returns it without looking at its argument.
 */
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Linq;


namespace GALRAVIO.Device
{
    public class PrinterSetToNone : FeatureBase, IFeature
    {
        #region Private Variables
        /// <summary>
        /// False until a non-null PrinterTypeCode arrives; HART devices never subscribe and so
        /// always report false.
        /// </summary>
        private bool IsPrinterSetToNone;
        #endregion
        #region Public Properties
        public Dictionary<string, object> OldValueDic { get; set; }
        public Dictionary<string, object> CurrentValueDic { get; set; }
        #endregion
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="value"></param>
        /// <param name="device"></param>
        public PrinterSetToNone(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }

        /// <summary>
        /// Description: Intialize method will call AddMonitoredItem function only for non-Hart devices
        /// </summary>
        private void Initialize()
        {
            if (!this._Device.IsFeatureEnabled("IsHart"))
            {
                AddMonitoredItem("PrinterTypeCode", "FeatureKeyCode", true);
            }
        }

        /// <summary>
        /// Description:-OnMonitoredItemValueChanged method monitors PrinterTypeCode
        /// </summary>
        /// <param name="itemValueCollection"></param>
        protected override void OnMonitoredItemValueChanged(ItemValueCollection itemValueCollection)
        {
            // Lets FeatureBase handle the notification as well, before this class reads its own
            // item.
            base.OnMonitoredItemValueChanged(itemValueCollection);
            if (itemValueCollection.Contains("PrinterTypeCode") && itemValueCollection["PrinterTypeCode"].Value != null)
            {
                int temp;
                // A value that does not parse as an int leaves temp at 0, which sets the flag to
                // false; 6 gives true, 5 or 7 give false.
                int.TryParse(itemValueCollection["PrinterTypeCode"].Value.ToString(), out temp);
                IsPrinterSetToNone = temp == 6;
            }
        }
        public bool IsFeatureEnabled(string name)
        {
            return IsPrinterSetToNone;
        }
    }
}
