/*
 * Prepares the sensor re-baseline page at subscription. It hides the timer and progress controls,
 * preselects one radio button for the sensor parts to re-baseline, and resets the
 * ReBaselineSensorStatus control to Started while hiding it.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class ReBaselineSensorMediator : WidgetMediatorBase
    {
        public ReBaselineSensorMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkControl control = _DeviceWidget.GetControl("TimeRemaininig");
            if (control != null)
            {
                control.Visible = false;
            }
            IProLinkControl control2 = _DeviceWidget.GetControl("ZeroCheckProgressBar");
            if (control2 != null)
            {
                control2.Visible = false;
            }

           
            // With the IsModbus feature, the device's fingerprint_select value picks the button: 0
            // selects CoilsandElectrodes, 1 selects Coilsonly and 2 selects Electrodesonly. Any
            // other value leaves the radio buttons as they were. Without the feature,
            // CoilsandElectrodes is always chosen.
            if (Device.IsFeatureEnabled("IsModbus"))
            {
                int sensorType = Device.ReadValue<int>("fingerprint_select");
                switch (sensorType)
                {
                    case 0:
                        SetRadioButton("CoilsandElectrodes", true);
                        break;
                    case 1:
                        SetRadioButton("Coilsonly", true);
                        break;
                    case 2:
                        SetRadioButton("Electrodesonly", true);
                        break;
                    default:
                        break;
                }
            }
            else
            {
                SetRadioButton("CoilsandElectrodes", true);
            }
            IProLinkStatusControl trimStatus = _DeviceWidget.GetControl("ReBaselineSensorStatus") as IProLinkStatusControl;
            // The status is set to Started before the control is hidden, so it no longer holds
            // whatever an earlier run left in it.
            trimStatus.SetStatus(RebaselineStatus.Started.ToString());
            trimStatus.Visible = false;
        }

        /// <summary>
        /// Sets the control only when it exists, is a ProLinkRadioButton and differs from the
        /// wanted state, so no set call is made when the state already matches.
        /// </summary>
        private void SetRadioButton(string name, bool value)
        {
            ProLinkRadioButton CoilsElectrodeControl = _DeviceWidget.GetControl(name) as ProLinkRadioButton;
            if (CoilsElectrodeControl != null && CoilsElectrodeControl.IsChecked() != value)
            {
                CoilsElectrodeControl.SetProLinkRadioButtonChecked(value);
            }
        }

    }
}
