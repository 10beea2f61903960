/*
 * Enables or disables three API differential zero controls whenever the device reports a change to
 * FeatureKeyCode, following whether the device has the API feature enabled.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ECP820FuelEfficiencyMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public ECP820FuelEfficiencyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only a FeatureKeyCode change re-checks the feature; changes to any other item leave
            // the three controls as they are.
            if (eventArgs.Item.Name.Equals("FeatureKeyCode"))
            {
                string[] cntrList = {
                        "APIDifferentialZeroMinimum",
                        "APIDifferentialZeroMaximum",
                        "APIDifferentialZero"
                        };
                if (Device.IsFeatureEnabled("API"))
                {
                    EnableDisbleAPIItems(cntrList, true);
                }
                else
                {
                    EnableDisbleAPIItems(cntrList, false);
                }
            }
        }

        /// <summary>
        /// Sets Enabled to flag on each named control the widget can find; a name with no control
        /// is skipped without error.
        /// </summary>
        private void EnableDisbleAPIItems(string[] cntrList, bool flag)
        {
            foreach (string cntrl in cntrList)
            {
                IProLinkControl itemSpecialunit = _DeviceWidget.GetControl(cntrl);
                if (itemSpecialunit != null)
                {
                    itemSpecialunit.Enabled = flag;
                }
            }
        }
    }
}
