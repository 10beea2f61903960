/*
 * After device subscription completes, sets the visibility of two checkbox controls (process
 * temperature display and process density display) from two device values. Transmitter mode 0
 * hides both. Any other mode shows temperature, and shows density only when process fluid is 2 or
 * 3.
 */
using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Description of DisplayVariableMediator8800D.
    /// </summary>
    internal class DisplayVariableMediator8800D
    : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="DisplayVariableMediator8800D" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public DisplayVariableMediator8800D(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion



        #region public methods

        /// <summary>
        /// Subscription is complete.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            // The base subscription logic runs first, so the widget's controls and items exist
            // before they are looked up below.
            base.AfterSubscribe(sender, eventArgs);
            // Both values are read from the device once per subscription, so changes made later
            // are not reflected until the next subscribe.
            int transmitterMode = Device.ReadValue<int>("TransmitterMode");
            int processfluid = Device.ReadValue<int>("ProcessFluid");
                        
            // Both controls must be ProLinkCheckBox instances; the as casts below yield null
            // otherwise, and setting Visible on null throws.
            var itemPriMdoAout = _DeviceWidget.GetControl("ProcessTemperature_Display");
            var Pout = _DeviceWidget.GetControl("ProcessDensity_Display");

            var itemAOT = _DeviceWidget.GetItem("ProcessTemperature_Display");
            var itemPDen = _DeviceWidget.GetItem("ProcessDensity_Display");

            // For example, mode 1 with fluid 3 shows both controls, while mode 1 with fluid 1
            // shows only the temperature control.
            if (Convert.ToInt16(transmitterMode) == 0)
            {
                (itemPriMdoAout as ProLink.Controls.ProLinkCheckBox).Visible = false;
                (Pout as ProLink.Controls.ProLinkCheckBox).Visible = false;
            }
            else
            {
                (itemPriMdoAout as ProLink.Controls.ProLinkCheckBox).Visible = true;
                (Pout as ProLink.Controls.ProLinkCheckBox).Visible = false;
                // Density is hidden just above, then re-shown here only for fluid codes 2 and 3.
                if (Convert.ToInt16(processfluid) == 2 || Convert.ToInt16(processfluid) == 3)
                {
                    (Pout as ProLink.Controls.ProLinkCheckBox).Visible = true;
                }
                else
                {
                    (Pout as ProLink.Controls.ProLinkCheckBox).Visible = false;
                }
            }
        }
        #endregion
    }
}
