using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests.Jobs.DeviceDataCapture
{
    /// <summary>
    /// The device data capture screen's view model (DDCViewModel) on the simulated transmitter, created and initialized
    /// as DDCUserControl creates it; its view, the WPF control, is absent here. Its trigger status decoding
    /// (AllTriggerStatusUpdate: DDCGlobalTriggerStatus split into five three-bit codes) can't run here: it hands each
    /// code it decodes to DDCStatusControl.SetTriggerStatus, which refreshes WPF's ItemsControl, and the only other code
    /// that decodes the word, ReadCompletedView, is a WPF window. What the view model does without WPF is run: the list
    /// of the variables to log, which it takes from the device's ProcVar_to_DataLogEnumeration.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class DeviceDataCaptureTests
    {
        [Fact]
        public void ViewModel_ListsTheDevicesLoggableVariablesByTheirLabels()
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            try
            {
                var viewModel = new DDCViewModel(device.Context, StartRegistrations.Create(), null)
                {
                    Definition = device.DeviceConfiguration.GetWidgetDefinition("DDCWidget"),
                };
                viewModel.Initialize();
                viewModel.RefreshProcessVariables();

                // Each with the code the storage slots hold, in the order of the texts shown.
                Assert.Equal(new[] { "Density 3", "Drive Gain 47", "Mass Flow Rate 0", "Temperature 1", "Volume Flow Rate 5" },
                    viewModel.PVItemCollection.Select(variable => variable.Label + " " + variable.PVCode));
                Assert.Equal(new[] { "Density", "DriveGain", "MassFlowRate", "Temperature", "VolumeFlowRate" },
                    viewModel.PVItemCollection.Select(variable => variable.Name));
            }
            finally
            {
                device.Stop();
            }
        }

        /// <summary>The screen's view model as its XAML's data controls bind it (ProLinkWidgetControl's Loaded).</summary>
        private sealed class BoundScreen : DDCViewModel
        {
            public BoundScreen(IDeviceContext context, IUnityContainer container) : base(context, container, null)
            {
            }

            /// <summary>A plain item where the program binds an EnumDataItem, whose list needs WPF's WindowsBase.</summary>
            public void BindPlain(DataItemDefinition definition, ClientNDDADevice device)
            {
                AddDataItem(new DataItem(definition, device, device.ResourceProvider));
            }
        }

        /// <summary>
        /// Each control of the screen binds an item of the device, a selector one with its list. With trigger 2 selected
        /// (TriggerIndex_SelectionChanged writes it at once), the set-up the user changes is written as Apply writes it
        /// after the user's Yes (ApplyChangesToTransmitter, in the WPF control): the 32 storage slots, StorageRate from the
        /// screen's SampleEvery, then the hot items. Trigger 1 keeps its own set-up; selecting trigger 2 again reads the
        /// written one back, the slots as InitializeSelectedPVList reads them.
        /// </summary>
        [Fact]
        public void TriggerSetUp_WrittenAsApplyWritesIt_IsReadBackForItsTrigger()
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;");
            try
            {
                var screen = new BoundScreen(device.Context, StartRegistrations.Create())
                {
                    Definition = device.DeviceConfiguration.GetWidgetDefinition("DDCWidget"),
                };
                screen.Initialize();
                List<(string Kind, string Item)> controls = SimulatedDevices.ScreenControls("ProLink.DeviceUI/src/DDCUserControl.xaml");
                Assert.Equal(20, controls.Count);
                foreach ((string kind, string name) in controls)
                {
                    DataItemDefinition item = device.GetDataItemDefinition(name);
                    Assert.True(item != null, name + " is not the device's");
                    if (kind == "SelectControl")
                    {
                        Assert.True(item is EnumDataItemDefinition, name + " has no list");
                        Assert.NotNull(device.NDDADeviceConfiguration.GetEnumeration(((PropertyDefinition)item.GetElement("Enum")).Value));
                        screen.BindPlain(item, device);
                    }
                    else
                    {
                        Assert.NotNull(screen.GetOrCreateBindableDataItem(name));
                    }
                }

                // Trigger 2 selected; its event A, trigger once, a 200 ms sample period, density and temperature logged.
                Assert.True(StatusCode.IsGood(device.Write("TriggerIndex", 4)));
                screen.RefreshSync();
                screen.SetUserValue("TriggerEventCode_A", 1);
                screen.SetUserValue("TriggerPVCode_A", 3);
                screen.SetUserValue("TriggerPVValue_A", 0.5f);
                screen.SetUserValue("TriggerOnceCode", 1);
                screen.SetValue("SampleEvery", 200);
                int[] logged = { 3, 1 };
                for (int slot = 0; slot < 32; slot++)
                {
                    Assert.True(StatusCode.IsGood(device.Write("TriggerStorageTypeIndex", slot)));
                    Assert.True(StatusCode.IsGood(device.Write("TriggerStorageTypeValue", slot < logged.Length ? logged[slot] : 251)));
                }
                Assert.True(StatusCode.IsGood(device.Write("StorageRate", screen.GetValue<int>("SampleEvery") / 10)));
                Assert.Equal(4, screen.GetHotItems().Count);
                Assert.True(StatusCode.IsGood(screen.WriteHotItems(screen.GetHotItems())));
                Assert.Empty(screen.GetHotItems());

                // The set-up shown for the trigger selected: its four items, StorageRate and its first three slots.
                Func<string> setUp = () =>
                {
                    screen.RefreshSync();
                    var slots = Enumerable.Range(0, 3).Select(slot =>
                    {
                        device.Write("TriggerStorageTypeIndex", slot);
                        return device.ReadValue<int>("TriggerStorageTypeValue");
                    });
                    return string.Join(" ", new[] { "TriggerEventCode_A", "TriggerPVCode_A", "TriggerPVValue_A", "TriggerOnceCode" }
                        .Select(name => Convert.ToString(screen.GetValue(name), System.Globalization.CultureInfo.InvariantCulture))
                        .Concat(new[] { device.ReadValue<int>("StorageRate").ToString() }).Concat(slots.Select(code => code.ToString())));
                };
                Assert.True(StatusCode.IsGood(device.Write("TriggerIndex", 3)));
                Assert.Equal("0 0 75 1 10 0 251 251", setUp());
                Assert.True(StatusCode.IsGood(device.Write("TriggerIndex", 4)));
                Assert.Equal("1 3 0.5 1 20 3 1 251", setUp());
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
