/*
 * Keeps the alert-simulation controls in step with the device's EnableAlertSimulationMode item,
 * and checks it again after each batch read and each device-side value change. EnableDiableGroup
 * reads that item and takes exactly the text "1" as on. It applies that flag to a fixed list of
 * group expanders, then hands it to Enabledisablegroup, which applies it to a fixed list of
 * register-bit select controls. When the mode item is missing or empty, nothing is touched, and
 * every control keeps the state it last had.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    class Gen5StatusSimulationMediator : WidgetMediatorBase
    {
        

        public Gen5StatusSimulationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base read handling runs first, so the mode item already holds the freshly read
            // value when EnableDiableGroup tests it.
            base.AfterReadItems(source, eventArgs);
            EnableDiableGroup();

        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            EnableDiableGroup();

        }

        private void EnableDiableGroup()
        {

            //For updating  and enabling 
            string[] checkBox = new string[]
            {
                "ConfigurationError", "CoreLowPower", "DataLossPossible", "DriveOverRange", "ElectronicsFailed",
                "DiscreteEventXActive", "ExtremePrimaryPurposVariable", "FlowmeterInitializing", "FunctionCheckFailed",
                "FunctionalCheckInProgress", "OutputFixed", "OutputSaturated", "ProcessAberration", "SecurityBreach", "SensorBeingSimulated",
                "SensorFailed", "SensorTransmitterCommunicationError", "TubeNotFull", "DisplayReadbackFail", "DisplayCommError", "ElectronicsWarning"
            };
            const string Status = "EnableAlertSimulationMode";


            DataItem healthStatus = _DeviceWidget.GetItem(Status);

            // A missing item, a null value or empty text leaves every control as it was, rather
            // than forcing the controls off.
            if (healthStatus == null || healthStatus.Value == null || string.IsNullOrEmpty(healthStatus.Value.ToString()))
            {
                return;
            }

            // Only the string "1" counts as enabled, so values such as "True", "2" or "0" all give
            // false.
            bool status = healthStatus.Value.ToString() == "1";



            foreach (var item in checkBox)
            {
                // A name with no control on this widget, or whose control is not a
                // ProLinkGroupExpander, is skipped without error.
                var item1 = _DeviceWidget.GetControl(item);
                if (item1 != null)
                {
                    (item1 as ProLinkGroupExpander)?.EnableDisableGroup(status);
                }
            }

            // Both branches pass the flag through unchanged, so this amounts to
            // Enabledisablegroup(status).
            if (status == true)
                Enabledisablegroup(true);
            else
                Enabledisablegroup(false);
        }

        private void Enabledisablegroup(bool status)
        {


            //Enable or Disable Register value... based on Expand option            
            string[] togg = new string[] { "Register5587Bit11", "Register5587Bit12", "Register5588Bit14", "Register5588Bit15", "Register5589Bit0",
                 "Register5589Bit2","Register5589Bit10","Register5589Bit12","Register5589Bit14","Register5590Bit0"};
            foreach (var item in togg)
            {
                var item1 = _DeviceWidget.GetControl(item);
                if (item1 != null)
                {
                    // Only SelectControl instances are changed, and each has its Enabled property
                    // set directly to the flag.
                    var item2 = (item1 as SelectControl);
                    if (item2 != null)
                    {
                        if (status == true)
                            (item2 as ProLinkControl).Enabled = true;
                        else
                            (item2 as ProLinkControl).Enabled = false;
                    }
                }
            }

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }
    }
}
