/*
 * Keeps the "PWChannelSetUpItems" choice in step with the pair of output channel B and C
 * assignment types. GetChannelAssignment runs when the widget activates: it reads both assignments
 * from the device and picks the matching setup choice. SetChannelAssignment runs on every user
 * change: it writes the pair that the current choice implies into the widget. Reads go through the
 * device object, while writes go through the widget items. Each pair that SetChannelAssignment
 * writes reads back as the same choice.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Converts between the channel setup choice and the channel B and C assignments on the device.
    /// </summary>
    public class Proving2700ChannelMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Source of the current B and C assignments. The constructor sets it once with an as cast,
        /// so it is null when the widget's device is of another type.
        /// </summary>
        private readonly GALRAVIO.Device.GALRAVIODevice _Device;

        public Proving2700ChannelMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            _Device = dataConfiguration.Device as GALRAVIO.Device.GALRAVIODevice;
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            // Runs on every activation, so the shown choice follows whatever is currently assigned
            // on the device.
            GetChannelAssignment();
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Any user change rewrites both channel assignments from the current setup choice.
            SetChannelAssignment();
        }
        /// <summary>
        /// Example: choosing Pulses_3_Digital_Level writes ProvingStart to B and ProvingStop to C.
        /// </summary>
        private void SetChannelAssignment()
        {
            var selectedItem = _DeviceWidget.GetValue<int>("PWChannelSetUpItems");
            if (selectedItem == (int)PWChannelSetupName.Pulses_4_Digital_On_Off)
            {
                _DeviceWidget.SetValue("OutputChannelBTypeAssignment", (int)ChannelAssignmentType.ProvingPulses);
                _DeviceWidget.SetValue("OutputChannelCTypeAssignment", (int)ChannelAssignmentType.ProvingStart);
            }
            else if (selectedItem == (int)PWChannelSetupName.Pulses_3_Digital_Level)
            {
                _DeviceWidget.SetValue("OutputChannelBTypeAssignment", (int)ChannelAssignmentType.ProvingStart);
                _DeviceWidget.SetValue("OutputChannelCTypeAssignment", (int)ChannelAssignmentType.ProvingStop);
            }
            else if (selectedItem == (int)PWChannelSetupName.Pulses_2_Digital_Permissive)
            {
                _DeviceWidget.SetValue("OutputChannelBTypeAssignment", (int)ChannelAssignmentType.ProvingStart);
                _DeviceWidget.SetValue("OutputChannelCTypeAssignment", (int)ChannelAssignmentType.ProvingStart);
            }
            else
            {
                // Reached by any other choice, including Pulses_1_Digital_Level. ProvingStart on B
                // with MeterVerification on C is the pair that maps back to that choice.
                _DeviceWidget.SetValue("OutputChannelBTypeAssignment", (int)ChannelAssignmentType.ProvingStart);
                _DeviceWidget.SetValue("OutputChannelCTypeAssignment", (int)ChannelAssignmentType.MeterVerification);
            }
        }
        /// <summary>
        /// Every comparison calls the device getters again rather than keeping the values in
        /// locals.
        /// </summary>
        private void GetChannelAssignment()
        {
            // With proving pulses on B, any of start, stop or verification on C reads back as the
            // 4-pulse setup. Unmatched pairs leave the choice unchanged.
            if (_Device.GetChannelBAssignment() == (int)ChannelAssignmentType.ProvingPulses)
            {
                if (_Device.GetChannelCAssignment() == (int)ChannelAssignmentType.ProvingStart ||
                    _Device.GetChannelCAssignment() == (int)ChannelAssignmentType.ProvingStop ||
                    _Device.GetChannelCAssignment() == (int)ChannelAssignmentType.MeterVerification) 
                    _DeviceWidget.SetValue("PWChannelSetUpItems", (int)PWChannelSetupName.Pulses_4_Digital_On_Off);
            }
            else if (_Device.GetChannelBAssignment() == (int)ChannelAssignmentType.ProvingStart &&
                     _Device.GetChannelCAssignment() == (int)ChannelAssignmentType.ProvingStop)
            {
                _DeviceWidget.SetValue("PWChannelSetUpItems", (int)PWChannelSetupName.Pulses_3_Digital_Level);
            }

            else if (_Device.GetChannelBAssignment() == (int)ChannelAssignmentType.ProvingStart &&
                     _Device.GetChannelCAssignment() == (int)ChannelAssignmentType.ProvingStart)
            {
                _DeviceWidget.SetValue("PWChannelSetUpItems", (int)PWChannelSetupName.Pulses_2_Digital_Permissive);
            }
            else if(_Device.GetChannelBAssignment() == (int)ChannelAssignmentType.ProvingStart &&
                    _Device.GetChannelCAssignment() == (int)ChannelAssignmentType.MeterVerification)
            {
                // Matches the pair that the fallback branch of SetChannelAssignment writes.
                _DeviceWidget.SetValue("PWChannelSetUpItems", (int)PWChannelSetupName.Pulses_1_Digital_Level);
            }
        }
    }
}
