/*
 * Keeps a setup page's ValveSwitch value and its TordatraSupport1 setting in step with the device
 * and the stored settings. ValveSwitch is worked out from device reads when the subscription
 * starts and again on every device value change. TordatraSupport1 goes both ways: at start the
 * stored "MarineBunkering" value, defaulting to "0", is pushed into the widget, and after each
 * read the widget's value is written back to settings. Errors in the valve logic are logged, not
 * shown to the user.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Marine Bunker MID setup page mediator class. 
    /// This class sets the valve switch state and keeps the TordatraSupport1 setting in sync with the page.
    /// </summary>
    public class MarineBunkerMIDSetupMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region Private Fields

        private readonly Logger log = LogManager.GetCurrentClassLogger();
        private const int VALVECLOSE = 0;
        /// <summary>
        /// Compared with WorldAreaCode; only this area can open the valve.
        /// </summary>
        private const int OIML = 1;
        private const int VALVEOPEN = 1;
        /// <summary>
        /// Values of DIAStartStopAllTotalization that pair the check with the first or second
        /// discrete input status.
        /// </summary>
        private const int DISCRETEINPUT1 = 98;
        private const int DISCRETEINPUT2 = 99;
        #endregion

        #region Constructors
        public MarineBunkerMIDSetupMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {}
        #endregion

        #region Event Handlers
        
        #region Methods

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        /// <summary>
        /// Initializes the subscription.
        /// </summary>
        public override void InitializeSubscription()
        {
            //Enable Disable Valve Switch
            SetValveSwitchValue();

            string tordatraSupport = ProLinkSettings.GetValue("MarineBunkering", "TordatraSupport1", "0");
            // A stored value that is not a whole number makes Convert.ToInt16 throw here, and
            // nothing in this method catches it.
            _DeviceWidget.SetValue("TordatraSupport1", Convert.ToInt16(tordatraSupport));
        }

        /// <summary>
        /// Called after reading values from the device.
        /// Stores the current TordatraSupport1 value in the settings.
        /// </summary>
        /// <param name="source">The source device.</param>
        /// <param name="eventArgs">The arguments for the value read event.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem tordatraSupport1 = _DeviceWidget.GetItem("TordatraSupport1");
            _DeviceWidget.SetValue("TordatraSupport1", tordatraSupport1.Value);
            // This makes the last value read on the page the one kept in settings, which
            // InitializeSubscription loads next time.
            ProLinkSettings.SetValue("MarineBunkering", "TordatraSupport1", Convert.ToString(tordatraSupport1.Value));
        }
        #endregion

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Recomputed on every device change so the switch follows the discrete input states.
            SetValveSwitchValue();
        }

        private void SetValveSwitchValue()
        {
            try
            {
                // All four reads happen before any check, so a failed read skips every SetValue
                // and leaves ValveSwitch as it was.
                int worldAreaCode = Device.ReadValue<int>("WorldAreaCode");
                int dIAStartStopAllTotalization = Device.ReadValue<int>("DIAStartStopAllTotalization");
                bool discreteInput1 = Device.ReadValue<bool>("0_DiscreteInput1Status");
                bool discreteInput2 = Device.ReadValue<bool>("1_DiscreteInput2Status");
                // Example: feature enabled, area 1, source 99 and input 2 true gives open; with
                // input 2 false, or any other area, it gives closed.
                if (Device.IsFeatureEnabled("MarineBunkering") && worldAreaCode == OIML)
                {
                    if ((dIAStartStopAllTotalization == DISCRETEINPUT1) && discreteInput1 ||
                        (dIAStartStopAllTotalization == DISCRETEINPUT2) && discreteInput2)
                    {
                        _DeviceWidget.SetValue("ValveSwitch", VALVEOPEN);
                    }
                    else
                    {
                        _DeviceWidget.SetValue("ValveSwitch", VALVECLOSE);
                    }
                }
                else
                {
                    _DeviceWidget.SetValue("ValveSwitch", VALVECLOSE);
                }
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
        }
        #endregion
    }
}
