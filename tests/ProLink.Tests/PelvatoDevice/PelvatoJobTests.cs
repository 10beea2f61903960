using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using Xunit;

namespace ProLink.Tests.PelvatoDevice
{
    /// <summary>
    /// The Pelvato 8712ES of ConfigFiles/Pelvato, connected as the simulation screen connects it (DeviceRegistry's
    /// galravio.simulation channel, ChannelFactory's connector) and built as ConnectionService.SetupDevice builds it
    /// from its ClientDevice definition (here as ClientNDDADevice: PelvatoDevice is a DeviceUI, which needs WPF). The
    /// jobs' mediators and operations are created by DeviceWidget from the widget definitions its menu names.
    /// </summary>
    public class PelvatoJobTests
    {
        private static ClientNDDADevice Connect(int protocol)
        {
            // Protocol 2 simulates a HART device, 1 a Modbus one.
            return SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=87;ADDRESS=1;VERSION=5;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=38;Protocol=" + protocol + ";",
                "Pelvato.Device.PelvatoDevice, Pelvato.Device");
        }

        /// <summary>Runs a job on a connected device and stops it after, as disconnecting does (its background workers end).</summary>
        private static void WithDevice(int protocol, Action<ClientNDDADevice> job)
        {
            ClientNDDADevice device = Connect(protocol);
            try
            {
                job(device);
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>The widget as a menu entry opens it: its definition, mediators and operations, the items its controls bind.</summary>
        private static DeviceWidget Open(ClientNDDADevice device, string name, params string[] boundItems)
        {
            var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition(name) };
            widget.Initialize();
            device.Context.AddWidget(widget);
            foreach (string item in boundItems)
            {
                Assert.NotNull(widget.GetOrCreateBindableDataItem(item));
            }
            widget.Subscribe();
            return widget;
        }

        [Fact]
        public void LoopTest_OpensOnTheFixedCurrentAndReleasesTheLoopOnClose()
        {
            WithDevice(2, device =>
            {
                device.Write("PVFixed_byDeviceStatus_3", true);
                device.Write("AnalogOutput", 12.5f);

                // FixAnalogOutputMediator8712, as the AnalogLoopTest widget names it.
                DeviceWidget widget = Open(device, "AnalogLoopTest", "SetOutputTo");
                Assert.Equal(12.5f, Convert.ToSingle(widget.GetValue("SetOutputTo")));

                widget.Close();
                Assert.Equal(0f, SimulatedDevices.Read(device, "PVFixedCurrent"));
                Assert.Equal(22.6f, SimulatedDevices.Read(device, "AnalogOutput"));
                Assert.Equal(false, SimulatedDevices.Read(device, "PVFixed_byDeviceStatus_3"));

                // A loop that is not fixed opens at 0.
                widget = Open(device, "AnalogLoopTest", "SetOutputTo");
                Assert.Equal(0f, Convert.ToSingle(widget.GetValue("SetOutputTo")));
            });
        }

        [Fact]
        public void FixOperation_WithoutAValueToFix_FailsAndLeavesTheOutput()
        {
            WithDevice(2, device =>
            {
                device.Write("AnalogOutput", 12.5f);
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("AnalogLoopTest") };
                widget.Initialize();

                // As ExecuteOperation runs it, without the catch that would hide an exception.
                IOperation operation = widget.GetOrCreateOperation("FixAnalogOutput");
                Assert.Equal("Pelvato.Device.FixAnalogOutputOperation", operation.GetType().FullName);
                operation.Device = device;
                operation.ResourceProvider = device.ResourceProvider;
                Assert.False(operation.Execute());
                Assert.Equal(12.5f, SimulatedDevices.Read(device, "AnalogOutput"));
            });
        }

        [Fact]
        public void ScaledTrim_ARangeWithEqualEndsWritesNoMeasuredCurrent()
        {
            // The 8712H's scaled trim: its range page, then the 4 mA point's reading in that range.
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=12;ADDRESS=1;VERSION=5;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=38;Protocol=2;");
            try
            {
                DeviceWidget range = Open(device, "SetScaledRangeOutputWidget", "SetLow", "SetHigh");
                range.SetUserValue("SetLow", 10f);
                range.SetUserValue("SetHigh", 10f);
                DeviceWidget point = Open(device, "4mAScaledTrim1OutputWidget", "SetScaleOutput");
                point.SetUserValue("SetScaleOutput", 5f);

                IOperation operation = point.GetOrCreateOperation("StartScaledAnalogTrim");
                operation.Device = device;
                operation.ResourceProvider = device.ResourceProvider;
                Assert.False(operation.Execute());
                Assert.Equal(4f, Convert.ToSingle(SimulatedDevices.Read(device, "MEAS_PV_CURR_LEVEL")));
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void SignalProcessing_TheOperationRecordsTheStatusThatTheFeatureReports()
        {
            WithDevice(2, device =>
            {
                DeviceWidget widget = Open(device, "OptimizeSignalProcessingWizard", "signal_processing_status");
                Assert.False(device.IsFeatureEnabled("IsDSPstatusEnabled"));

                widget.GetItem("signal_processing_status").SetValue(1);
                Assert.True(widget.ExecuteOperation("DigitalSignalProcessing"));
                Assert.True(device.IsFeatureEnabled("IsDSPstatusEnabled"));

                // Any status but 1 records the processing as off.
                widget.GetItem("signal_processing_status").SetValue(2);
                Assert.True(widget.ExecuteOperation("DigitalSignalProcessing"));
                Assert.False(device.IsFeatureEnabled("IsDSPstatusEnabled"));
            });
        }

        [Fact]
        public void PulseOutput_TheStandardApplyWritesTheEditedWidthScaledByTen()
        {
            WithDevice(2, device =>
            {
                DeviceWidget widget = Open(device, "PulseOutputWidget", "pulse_width_value");
                Assert.Equal(0.5f, Convert.ToSingle(SimulatedDevices.Read(device, "pulse_width_value")));

                // The width's Apply button runs the operationSection's Apply, which the widget finds by that name.
                Assert.Contains(widget.Definition.GetElement("Layout").Children.OfType<ButtonDefinition>(), b => b.Action == "Apply");
                Assert.IsType<PropertyGridWriteHotItemsOperation>(widget.GetOrCreateOperation("Apply"));

                // Its write after the user's OK (its Execute names WPF types, which don't load here): the pending
                // items, less the screen's own.
                widget.SetUserValue("pulse_width_value", 2f);
                ItemValueCollection pending = widget.GetHotItems();
                widget.ClearHotItemsBySource("Screen");
                Assert.True(StatusCode.IsGood(widget.WriteHotItems(pending)));

                // PulseWidth8712E sends the width in tenths.
                Assert.Equal(20f, Convert.ToSingle(SimulatedDevices.Read(device, "pulse_width_value")));
            });
        }

        [Fact]
        public void DeviceSetup_WritesTheTubeSizeInWholeHundredths()
        {
            WithDevice(2, device =>
            {
                // DeviceSetUpConfigurationMediator, as DeviceSetupConfigurationWidget names it.
                DeviceWidget widget = Open(device, "DeviceSetupConfigurationWidget", "flow_tube_size");
                widget.SetUserValue("flow_tube_size", 1.05f);
                ItemValueCollection pending = widget.GetHotItems();
                widget.ClearHotItemsBySource("Screen");
                Assert.True(StatusCode.IsGood(widget.WriteHotItems(pending)));

                // 1.05 is 105 hundredths, not 104.
                Assert.Equal(105f, Convert.ToSingle(SimulatedDevices.Read(device, "flow_tube_size")));
            });
        }

        /// <summary>The device's licence state read twice, as the licence subscription polls it: the change is what the feature hears.</summary>
        private static void Poll(ClientNDDADevice device, string item, object value, string feature)
        {
            SimulatedDevices.Read(device, item);
            device.Write(item, value);
            SimulatedDevices.Read(device, item);
            var watch = Stopwatch.StartNew();
            while (!device.IsFeatureEnabled(feature) && watch.ElapsedMilliseconds < 5000)
            {
                Thread.Sleep(10);
            }
        }

        [Fact]
        public void Task8_FinishOnThePressurePageCompletesTheTask()
        {
            WithDevice(2, device =>
            {
                // The task selection as the commissioning wizard holds it (its mediator needs WPF, so it isn't subscribed).
                var selection = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("CommissioningWizardTaskSelection") };
                selection.Initialize();
                device.Context.AddWidget(selection);
                Assert.NotNull(selection.GetOrCreateBindableDataItem("Task8ConfigureIOWizardStatus"));
                DeviceWidget page = Open(device, "PressureModeFixedWidget", "ProcessPressure");

                // As the wizard's Finish runs the page's OnFinish operations.
                Assert.True(page.ExecuteOperation("Task8Completed"));
                Assert.Equal("Completed", selection.GetValue("Task8ConfigureIOWizardStatus"));
                Assert.Equal("Completed", device.Settings.GetCommissioningWizardSettings("TaskStatus").Task8Status);
            });
        }

        [Fact]
        public void LicensedOptions_FollowTheLicenceStateBitsOverHartAndTheOptionItemsOverModbus()
        {
            WithDevice(2, hart =>
            {
                Assert.False(hart.IsFeatureEnabled("IsLineNoiseLicensed"));
                Poll(hart, "license_state_0", 0x0A, "IsLineNoiseLicensed");
                Assert.True(hart.IsFeatureEnabled("IsLineNoiseLicensed"));          // 0x02
                Assert.True(hart.IsFeatureEnabled("IsMeterVerificationLicensed"));  // 0x08
                Assert.False(hart.IsFeatureEnabled("IsProcessNoiseLicensed"));      // 0x01
                Assert.False(hart.IsFeatureEnabled("IsDigitalIOLicensed"));         // 0x04
            });

            WithDevice(1, modbus =>
            {
                Assert.False(modbus.IsFeatureEnabled("IsDigitalIOLicensed"));
                Poll(modbus, "DigitalIO", 1, "IsDigitalIOLicensed");
                Assert.True(modbus.IsFeatureEnabled("IsDigitalIOLicensed"));
                Assert.False(modbus.IsFeatureEnabled("IsLineNoiseLicensed"));
            });
        }
    }
}
