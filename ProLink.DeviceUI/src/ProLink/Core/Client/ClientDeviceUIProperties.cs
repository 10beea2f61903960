/*
 * Holds three process-wide boolean flags in static fields, each starting as true and readable or
 * writable by any caller without creating an instance.
 */
namespace ProLink.Core.Client
{
    public class ClientDeviceUIProperties
    {
        /// <summary>
        /// Both reset flags start true, and setting either one leaves the other unchanged.
        /// </summary>
        static bool _enableInventoryTotalsReset = true;
        static bool _enableTotalsReset = true;

        /// <summary>
        /// Starts true and stays true until a caller sets IsLoadingFirstTime; nothing here changes
        /// it on its own.
        /// </summary>
        static bool _isLoadingFirstTime = true;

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
