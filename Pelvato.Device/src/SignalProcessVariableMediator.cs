/*
 * Switches the signal-processing screen between display groups according to the device's
 * PrimaryMAOVariableCode. Initialization puts 20 into FilterAdjustDensity_Screen. The code is then
 * checked after every read and whenever that item changes from either the device or the user, and
 * each recognized code publishes its own group state.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    class SignalProcessVariableMediator : WidgetMediatorBase,IWidgetMediator
    {
        public SignalProcessVariableMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition): base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            // The screen item gets 20 before the first read arrives.
            _DeviceWidget.SetValue("FilterAdjustDensity_Screen", 20);
        }
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            CheckPrimaryMAOVariableCode();
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only a change to PrimaryMAOVariableCode triggers a re-check; other items are
            // ignored.
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                CheckPrimaryMAOVariableCode();
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            if (eventArgs.Item.Name == "PrimaryMAOVariableCode")
            {
                CheckPrimaryMAOVariableCode();
            }
        }

        /// <summary>
        /// Reads the code as int and converts it to UInt16, which throws OverflowException for a
        /// negative value. Codes 0, 4, 5, 6 and 12 each publish one state; any other code publishes
        /// nothing.
        /// </summary>
        public void CheckPrimaryMAOVariableCode()
        {
            var op = Convert.ToUInt16(Device.ReadValue<int>("PrimaryMAOVariableCode"));
            switch (op)
            {
                case 0:
                    _DeviceWidget.PublishState("proc_data_signal_proc_group");
                    break;
                case 4:
                    _DeviceWidget.PublishState("proc_data_signal_proc_group1");
                    break;
                case 5:
                    _DeviceWidget.PublishState("proc_data_signal_proc_group2");
                    break;
                case 6:
                    _DeviceWidget.PublishState("proc_data_signal_proc_group3");
                    break;
                case 12:
                    _DeviceWidget.PublishState("proc_data_signal_proc_group4");
                    break;
                default:
                    return;
            }
        }
    }
}
