/*
 * Keeps a pressure-compensation widget in step with two device polling slots, where a slot whose
 * polled variable code is 53 is polling pressure and 251 is written to slots that should stop.
 * Around each read, setValueOnLoad derives the widget's PresureSource and PollingSlot choices from
 * the two device codes, and EnableDisableGroup then shows or hides groups and items from those
 * choices, so the two must run in that order. After a read, the user is prompted when both slots
 * poll pressure. UserValueChanged turns user edits of the two choices into device writes, asking
 * for confirmation before pressure is moved from one slot to the other.
 */
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class ExternalCompensationPolling2400Mediator : WidgetMediatorBase, IWidgetMediator
    {
        /// <summary>
        /// Names of device data items, widget groups and items; compensationMsc and proLinkIII are
        /// resource keys for the prompt text and its caption.
        /// </summary>
        const string EnableCoriolisPressureComp = "EnableCoriolisPressureComp";
        const string EnableExternalTemperature = "EnableUseExternalTempForCalcs";
        const string ExternalPolling1Group = "ExternalPolling1";
        const string ExternalPolling2Group = "ExternalPolling2";
        const string PressureSource = "PressureSource";
        const string PollingSlot = "PollingSlot";
        const string compensationMsc = "ExternalCompensationMessageonDuplicate";
        const string proLinkIII = "ProLinkIII";
        /// <summary>
        /// Polled variable code treated as pressure throughout; each check compares a slot's code
        /// against it.
        /// </summary>
        const int pressureVariableCode = 53;

        /// <summary>
        /// Code written to a slot that should stop polling pressure, as on the OK path of the
        /// after-read prompt and on source choice "0".
        /// </summary>
        int polledVariableCode = 251;

        public ExternalCompensationPolling2400Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Both slots polling pressure is the only case that raises this prompt; other
            // combinations go straight to the derivation below.
            if (Device.ReadValue<int>("PolledVariableCode1") == pressureVariableCode &&
                             Device.ReadValue<int>("PolledVariableCode2") == pressureVariableCode)
            {
                // This prompt offers OK and Cancel; OK writes 251 to both codes so neither slot
                // polls pressure, while Cancel leaves the device as it was.
                MessageBoxResult result = System.Windows.MessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString(compensationMsc),
                               _DeviceWidget.Context.Device.ResourceProvider.GetString(proLinkIII), MessageBoxButton.OKCancel);
                if (result == MessageBoxResult.OK)
                {
                    Device.Write("PolledVariableCode1", polledVariableCode);
                    Device.Write("PolledVariableCode2", polledVariableCode);
                }
            }
            // setValueOnLoad must come first, because EnableDisableGroup reads the PresureSource
            // and PollingSlot widget items that it sets.
            setValueOnLoad();
            EnableDisableGroup();
        }

        void EnableDisableGroup()
        {
            // Without a definition for the compensation flag the method does nothing, and every
            // group and item keeps its current visibility.
            DataItemDefinition di = Device.GetDataItemDefinition(EnableCoriolisPressureComp);
            if (di != null)
            {
                bool pressureCompEnabled = Device.ReadValue<bool>(EnableCoriolisPressureComp);
                pressureCompEnabled.ToString();
                // With compensation off, the source group and both polling groups are hidden; the
                // items inside them are not touched one by one.
                if (!pressureCompEnabled)
                {
                    _DeviceWidget.HideGroup(PressureSource);
                    _DeviceWidget.HideGroup(ExternalPolling1Group);
                    _DeviceWidget.HideGroup(ExternalPolling2Group);
                }
                else
                {
                    _DeviceWidget.ShowGroup(PressureSource);
                    // The source choice set by setValueOnLoad or the user: "1" shows polling
                    // controls, "2" hides every pressure input, and any other value shows
                    // External_PressureInput.
                    DataItem pressureSource = _DeviceWidget.GetItem("PresureSource");

                    if (pressureSource.Value.ToString() == "1")
                    {
                        DataItem item = _DeviceWidget.GetItem(PollingSlot);
                        // The tag item is shown only while PollingControlCode1 is nonzero,
                        // whichever slot is chosen.
                        int polledValue = Device.ReadValue<int>("PollingControlCode1");
                        if (polledValue == 0)
                        {
                            _DeviceWidget.HideItem("PollingTag1_Str8");
                        }
                        else
                        {
                            _DeviceWidget.ShowItem("PollingTag1_Str8");
                        }
                        // Slot "1" shows the second polling group and slot "0" the first; any
                        // other slot value leaves both groups as they were.
                        if (item.Value.ToString() == "1")
                        {
                            _DeviceWidget.HideItem("External_PressureInput");
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.ShowGroup(ExternalPolling2Group);
                            _DeviceWidget.ShowItem(PollingSlot);

                        }
                        if (item.Value.ToString() == "0")
                        {
                            _DeviceWidget.HideItem("External_PressureInput");
                            _DeviceWidget.ShowGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            _DeviceWidget.ShowItem(PollingSlot);
                        }
                    }
                    else
                        if (pressureSource.Value.ToString() == "2")
                    {
                        _DeviceWidget.HideItem("External_PressureInput");
                        _DeviceWidget.HideGroup(ExternalPolling1Group);
                        _DeviceWidget.HideGroup(ExternalPolling2Group);
                        _DeviceWidget.HideItem(PollingSlot);
                    }
                    else
                    {
                        // This branch also handles "0" and any value other than "1" and "2".
                        _DeviceWidget.ShowItem("External_PressureInput");
                        _DeviceWidget.HideGroup(ExternalPolling1Group);
                        _DeviceWidget.HideGroup(ExternalPolling2Group);
                        _DeviceWidget.HideItem(PollingSlot);
                    }

                }

            }
        }

        void setValueOnLoad()
        {
            int polledValue1 = Device.ReadValue<int>("PolledVariableCode1");
            int polledValue2 = Device.ReadValue<int>("PolledVariableCode2");
            // Example: codes 251 and 251 give PresureSource 0 and leave PollingSlot unchanged; 53
            // and 251 give PresureSource 1 and PollingSlot 0; 251 and 53 give PresureSource 1 and
            // PollingSlot 1.
            if (Device.ReadValue<int>("PolledVariableCode1") != pressureVariableCode &&
                            Device.ReadValue<int>("PolledVariableCode2") != pressureVariableCode)
            {
                _DeviceWidget.SetValue("PresureSource", 0);
            }
            // True whenever at least one slot holds 53, the exact opposite of the test above, so
            // this method always sets PresureSource to 0 or 1 and never to 2.
            if ((Device.ReadValue<int>("PolledVariableCode1") == pressureVariableCode &&
                Device.ReadValue<int>("PolledVariableCode2") == pressureVariableCode) || (Device.ReadValue<int>("PolledVariableCode1") == pressureVariableCode ||
                Device.ReadValue<int>("PolledVariableCode2") == pressureVariableCode))
            {
                _DeviceWidget.SetValue("PresureSource", 1);
            }
            // Slot 1 is checked first, so when both codes are 53 PollingSlot becomes 0.
            if (Device.ReadValue<int>("PolledVariableCode1") == pressureVariableCode)
            {
                _DeviceWidget.SetValue(PollingSlot, 0);
            }
            else
            {
                if (Device.ReadValue<int>("PolledVariableCode2") == pressureVariableCode)
                {
                    _DeviceWidget.SetValue(PollingSlot, 1);
                }
            }
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Only PresureSource and PollingSlot edits are acted on; the base handler runs first
            // for every item.
            switch (eventArgs.Item.Name)
            {
                case "PresureSource":
                    switch (eventArgs.Item.Value.ToString())
                    {
                        // Choice 0 writes 251 to both slots so neither polls pressure, and shows
                        // the manual pressure input.
                        case "0":
                            _DeviceWidget.ShowItem("External_PressureInput");
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            _DeviceWidget.HideItem(PollingSlot);
                            Device.Write("PolledVariableCode1", polledVariableCode);
                            Device.Write("PolledVariableCode2", polledVariableCode);
                            break;
                        // Choice 1 starts on slot 1: only code 1 is written as 53, and code 2
                        // keeps whatever it held.
                        case "1":
                            _DeviceWidget.HideItem("External_PressureInput");
                            _DeviceWidget.ShowItem(PollingSlot);
                            _DeviceWidget.ShowGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            Device.Write("PolledVariableCode1", pressureVariableCode);
                            break;
                        // Choice 2 only changes visibility and writes nothing to the device.
                        case "2":
                            _DeviceWidget.HideItem("External_PressureInput");
                            _DeviceWidget.HideGroup(ExternalPolling1Group);
                            _DeviceWidget.HideGroup(ExternalPolling2Group);
                            _DeviceWidget.HideItem(PollingSlot);
                            break;
                    }
                    break;
                case PollingSlot:
                    switch (eventArgs.Item.Value.ToString())
                    {
                        case "0":
                            // Choosing slot 0 asks for confirmation only when slot 2 is
                            // already polling pressure; if the user declines, slot 1 is reset to
                            // polledVariableCode instead of pressure.
                            if (Device.ReadValue<int>("PolledVariableCode2") == pressureVariableCode)
                            {
                                // Unlike the after-read prompt, this one uses ProlinkMessageBox
                                // with Yes and No buttons.
                                MessageBoxResults result = ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString(compensationMsc),
                               _DeviceWidget.Context.Device.ResourceProvider.GetString(proLinkIII), MessageBoxButtons.YesNo);
                                if (result == MessageBoxResults.Yes)
                                {
                                    // Yes moves pressure onto slot 1 and writes 251 to slot 2, so
                                    // exactly one slot polls pressure.
                                    Device.Write("PolledVariableCode1", pressureVariableCode);
                                    Device.Write("PolledVariableCode2", polledVariableCode);
                                    _DeviceWidget.ShowGroup(ExternalPolling1Group);
                                    _DeviceWidget.HideGroup(ExternalPolling2Group);
                                    _DeviceWidget.ShowItem(PollingSlot);
                                }
                                else
                                {
                                    Device.Write("PolledVariableCode1", polledVariableCode);
                                    
                                }
                            }
                            else
                            {
                                Device.Write("PolledVariableCode1", pressureVariableCode);
                                _DeviceWidget.ShowGroup(ExternalPolling1Group);
                                _DeviceWidget.HideGroup(ExternalPolling2Group);
                                _DeviceWidget.ShowItem(PollingSlot);
                            }
                            break;
                        case "1":
                            // Choosing slot 1 asks for confirmation only when slot 1 is
                            // already polling pressure; when it is not, slot 2 is set to poll
                            // pressure directly.
                            if (Device.ReadValue<int>("PolledVariableCode1") == pressureVariableCode)
                            {
                                MessageBoxResults result = ProlinkMessageBox.Show(_DeviceWidget.Context.Device.ResourceProvider.GetString(compensationMsc),
                               _DeviceWidget.Context.Device.ResourceProvider.GetString(proLinkIII), MessageBoxButtons.YesNo);
                                if (result == MessageBoxResults.Yes)
                                {
                                    // Yes moves pressure onto slot 2 and writes 251 to slot 1.
                                    Device.Write("PolledVariableCode2", pressureVariableCode);
                                    Device.Write("PolledVariableCode1", polledVariableCode);
                                    _DeviceWidget.HideGroup(ExternalPolling1Group);
                                    _DeviceWidget.ShowGroup(ExternalPolling2Group);
                                    _DeviceWidget.ShowItem(PollingSlot);
                                    _DeviceWidget.SetValue("PolledVariableCode2", 1);
                                }
                                else
                                {
                                    // No writes 251 to slot 2 and leaves slot 1 polling pressure.
                                    Device.Write("PolledVariableCode2", polledVariableCode);
                                }
                            }
                            else
                            {
                                Device.Write("PolledVariableCode2", pressureVariableCode);
                                _DeviceWidget.HideGroup(ExternalPolling1Group);
                                _DeviceWidget.ShowGroup(ExternalPolling2Group);
                                _DeviceWidget.ShowItem(PollingSlot);
                            }
                            break;
                        default:
                            break;
                    }
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// The same derivation and visibility pass runs before the read as after it, using whatever
        /// values the device and widget hold at that moment.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            setValueOnLoad();
            EnableDisableGroup();

        }

    }
}
