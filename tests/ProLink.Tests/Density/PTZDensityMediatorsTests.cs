/*
 * Builds a bare widget on the simulated density meter, holding only the
 * DiagnosticInputDensitySource item and two status indicators that stand in for polling groups. It
 * then registers PTZDensityMediators by its type name, sets the source to 2 and passes that edit
 * to the mediator. The test checks that the mediator hides the density group and leaves the CO
 * group visible.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// PTZDensityMediators on the simulated density meter: a source selector shows and hides only its own fields and
    /// polling groups.
    /// </summary>
    public class PTZDensityMediatorsTests
    {
        [Fact]
        public void DiagnosticInputDensitySource2_LeavesTheCOPollingGroups()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                // The definition is empty, so the widget holds only the item and the controls
                // added below, which the mediator finds by name.
                var widget = new DeviceWidget(device.Context) { Device = device, ResourceProvider = device.ResourceProvider, Definition = new WidgetDefinition() };
                var source = new DataItem(new NDDADataItemDefinition { Name = "DiagnosticInputDensitySource" }, device, device.ResourceProvider);
                widget.BindableItemCollection.Add(source);
                // Both indicators start visible, so any hidden one was hidden by the mediator.
                var coGroup = new StatusIndicator { Definition = new ControlDefinition { Name = "PercentCOExternalPolling1" }, Visible = true };
                var densityGroup = new StatusIndicator { Definition = new ControlDefinition { Name = "DiagnosticInputDensityExternalPolling1" }, Visible = true };
                widget.AddControl(coGroup);
                widget.AddControl(densityGroup);
                widget.RegisterMediator(new WidgetMediatorDefinition { Name = "PTZDensityMediators", Type = "ProLink.Density.PTZDensityMediators, ProLink.Density" });

                // The user picks the diagnostic input density's source 2.
                source.SetUserValue(2);
                // The edit goes straight to index 0, the only mediator registered.
                widget._WidgetMediators[0].UserValueChanged(widget, new DataItemEventArgs(source));

                Assert.True(coGroup.Visible);
                Assert.False(densityGroup.Visible);
            }
            finally
            {
                // Stopping here in finally ends the simulated meter even when an assertion fails.
                device.Stop();
            }
        }
    }
}
