using System.Linq;
using ProLink.Core.Client;
using ProLink.DeviceUI;
using ProLink.Tests.Infrastructure;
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
    }
}
