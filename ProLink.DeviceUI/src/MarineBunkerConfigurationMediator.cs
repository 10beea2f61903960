using System;
using System.Linq;
using GALRAVIO.Device;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Marine Bunker configuration page mediator class. 
    /// This class initiates the subscription and provides logic for enabling/ disabling items based on the configuration.
    /// </summary>
    public class MarineBunkerConfigurationMediator : WidgetMediatorBase, IWidgetMediator
    {
        #region Public Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="MarineBunkerConfigurationMediator"/> class.
        /// </summary>
        /// <param name="name">The name of the page.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public MarineBunkerConfigurationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Called after reading values from the device.
        /// Enables/ Disables the controls on the UI after subscription is complete.
        /// </summary>
        /// <param name="source">The source device.</param>
        /// <param name="eventArgs">The arguments for the value read event.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // Header and footer text is trimmed and written back so padding read from the device
            // does not show in the page fields. The "_Str22" names suggest a 22-character field;
            // that is not checked here.
            string HeaderLine1 = _DeviceWidget.GetValue("HeaderLine1_Str22").ToString().Trim();
            _DeviceWidget.SetValue("HeaderLine1_Str22", HeaderLine1);

            string HeaderLine2 = _DeviceWidget.GetValue("HeaderLine2_Str22").ToString().Trim();
            _DeviceWidget.SetValue("HeaderLine2_Str22", HeaderLine2);

            string FooterLine = _DeviceWidget.GetValue("Footer_Str22").ToString().Trim();
            _DeviceWidget.SetValue("Footer_Str22", FooterLine);
            // MarineBunkerMassTotal is always set to true after every read, whatever the device
            // returned.
            _DeviceWidget.SetValue("MarineBunkerMassTotal", true);
        }

        /// <summary>
        /// Called before reading values from the device.
        /// Enables/ Disables the controls on the UI after subscription is complete.
        /// </summary>
        /// <param name="itemsToReadCollection">The item names to read.</param>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // The setting is read as a string with a default of "0", so a missing entry leaves the
            // options enabled. A non-numeric value makes Convert.ToInt16 throw, and a value
            // outside the Int16 range overflows.
            if (Convert.ToInt16(ProLinkSettings.GetValue("MarineBunkering", "TordatraSupport1", "0")) == 1)
            {
                // This list also disables MarineBunkerMassTotal, which AfterSubscribe neither
                // disables nor re-enables, so it stays disabled until the page is rebuilt.
                _DeviceWidget.DisableItems("MarineBunkerMassTotal", "ShowMassInventoryBunkerPrintTicket",
                    "ShowAverageTemperatureBunkerPrintTicket", "ShowAlarmOccured", "ShowPBatchAeratedBunkerPrintTicket",
                    "ShowMassAirFooterBunkerPrintTicket", "ShowOIMLResultsBunkerPrintTicket", "BunkerDetails",
                    "AevAPIDensity", "GrossVolTotal", "NetVolTotal", "SpringTCParameter");
            }
        }
        /// <summary>
        /// Called after user value gets changed from the graphical user interface.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.DataItemEventArgs"/> instance containing the event data.</param>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Called after the subscription is complete.
        /// </summary>
        /// <param name="sender">The sender of the event arguments.</param>
        /// <param name="eventArgs">The Subscription event arguments.</param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // The same setting is checked again here so the items are re-enabled when it is
            // anything other than 1. BeforeReadItems only ever disables them.
            if (Convert.ToInt16(ProLinkSettings.GetValue("MarineBunkering", "TordatraSupport1", "0")) == 1)
            {
                _DeviceWidget.DisableItems("ShowMassInventoryBunkerPrintTicket", "ShowAverageTemperatureBunkerPrintTicket",
                    "ShowAlarmOccured", "ShowPBatchAeratedBunkerPrintTicket", "ShowMassAirFooterBunkerPrintTicket", "ShowOIMLResultsBunkerPrintTicket",
                    "BunkerDetails", "AevAPIDensity", "GrossVolTotal", "NetVolTotal", "SpringTCParameter");
            }
            else
            {
                _DeviceWidget.EnableItems("ShowMassInventoryBunkerPrintTicket", "ShowAverageTemperatureBunkerPrintTicket",
                    "ShowAlarmOccured", "ShowPBatchAeratedBunkerPrintTicket", "ShowMassAirFooterBunkerPrintTicket", "ShowOIMLResultsBunkerPrintTicket",
                    "BunkerDetails", "AevAPIDensity", "GrossVolTotal", "NetVolTotal", "SpringTCParameter");
            }
        }
        #endregion
    }
}
