/*
 * Maps the device's OutputOptionBoard value onto three named option boards. The constructor
 * registers a change handler on the item's value container and then reads the value once. The
 * handler replaces the stored key on each non-null change, and IsFeatureEnabled compares the key
 * to one fixed number per board name. No configuration tag check guards this setup.
 */
namespace GALRAVIO.Device
{
    using log4net;
    using ProLink.Core;
    using ProLink.Core.Client;
    using System;
    public class OptionBoardFeatureHandler : FeatureBase, IFeature
    {
        public System.Collections.Generic.Dictionary<string, object> OldValueDic { get; set; }
        public System.Collections.Generic.Dictionary<string, object> CurrentValueDic { get; set; }
        private static readonly ILog log = LogManager.GetLogger(typeof(FeatureKeyHandler));
        /// <summary>
        /// An exact value compared for equality, not a bit mask: key 3 makes every board name
        /// return false.
        /// </summary>
        private uint _optionBoardKey;
        public OptionBoardFeatureHandler(string value, ClientNDDADevice device)
            : base(value, device)
        {
            Initialize();
        }
        internal void Initialize()
        {
            IValueContainer valueContainer = _Device.GetOrCreateValueContainer("OutputOptionBoard");
            // Each call to Initialize attaches one more handler to the container.
            valueContainer.ValueChanged += new ValueChangedDelegate(outputOptionBoard_ValueChanged);
            _optionBoardKey = _Device.ReadValue<uint>("OutputOptionBoard");
        }
        void outputOptionBoard_ValueChanged(object sender, ValueChangedEventArgs args)
        {
            try
            {
                if (args != null)
                {
                    if (args.Value != null)
                    {
                        // Convert.ToUInt32 throws for negative values. The exception is logged and
                        // the previous key kept.
                        _optionBoardKey = Convert.ToUInt32(args.Value);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        public bool IsFeatureEnabled(string name)
        {
            // A key of 0 reports OptionBoard9, so this board reads as fitted when the first read
            // of the board fails, since that read gives zero.
            if ((name == "OptionBoard9") && (_optionBoardKey == 0))
            {
                return true;
            }
            // Key 1 matches only OptionBoard14 and key 2 only OptionBoard15. Any other name
            // returns false whatever the key.
            if ((name == "OptionBoard14") && (_optionBoardKey == 1))
            {
                return true;
            }
            if ((name == "OptionBoard15") && (_optionBoardKey == 2))
            {
                return true;
            }
            return false;
        }
    }
}
