/*
 * Holds three flags shared across the whole program in static fields. Each flag is exposed through
 * a plain get/set property with no validation or change notification, so every caller reads and
 * writes the same values.
 */
namespace ProLink.DeviceUI
{
    public static class ClientDeviceUIProperties
    {
        /// <summary>
        /// All three flags start as true until some caller sets them to false.
        /// </summary>
        private static bool _enableInventoryTotalsReset = true;
        private static bool _enableTotalsReset = true;
        private static bool _isLoadingFirstTime = true;

        public static bool EnableInventoryTotalsReset
        {
            get
            {
                return _enableInventoryTotalsReset;
            }
            set
            {
                _enableInventoryTotalsReset = value;
            }
        }

        public static bool EnableTotalsReset
        {
            get
            {
                return _enableTotalsReset;
            }
            set
            {
                _enableTotalsReset = value;
            }
        }

        public static bool IsLoadingFirstTime
        {
            get
            {
                return _isLoadingFirstTime;
            }
            set
            {
                _isLoadingFirstTime = value;
            }
        }
    }
}
