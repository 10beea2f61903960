using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Tests.DeviceUI;
using Xunit;

namespace ProLink.Tests.Print
{
    /// <summary>
    /// The device's printed configuration (DeviceReportBase's printable groups) on the simulated transmitter: a
    /// printable widget whose controls print through the print items their printPath names, one a single value
    /// (MeterVerificationFreaturePrint, from a bit of FeatureKeyCode) and one a list (DatePrintContainterType, the
    /// control's item as a date), beside a control that its printIf leaves out and a plain control, which prints its item's value read from the device. The family's widgets name no list item
    /// and no printIf yet (the controls that take them are on job widgets still to come), so this widget is added here to
    /// the device's widget section as the loader adds one, beside the family's printable widgets. The printing itself
    /// (DeviceReportPrint) needs WPF; the groups it prints come from DeviceReportBase, which does not.
    /// </summary>
    // Beside MeterVerificationTests: both use the simulated transmitter at address 1, which Stop ends.
    [Collection("OfflineDatabase")]
    public class PrintedGroupTests
    {
        private sealed class Report : DeviceReportBase
        {
            internal List<PrintGroup> Groups() => GetPrintableGroups();
        }

        [Fact]
        public void PrintableGroups_PrintThroughPrintItems_AndLeaveOutWhatPrintIfExcludes()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                Assert.True(StatusCode.IsGood(device.Write("FeatureKeyCode", 2048 | 1)));
                // The simulated transmitter has no date item yet: its tag carries the date.
                Assert.True(StatusCode.IsGood(device.Write("Tag_Str8", "2024-05-17")));

                var layout = new StackLayoutDefinition { Name = "Layout" };
                layout.AddElement(new TextDefinition
                {
                    Name = "MeterVerificationFeature", Label = "MeterVerificationFeature",
                    PrintPath = "ProLink.DeviceUI.MeterVerificationFreaturePrint, ProLink.DeviceUI",
                });
                layout.AddElement(new DateDefinition
                {
                    Name = "Tag_Str8", Label = "Tag", PrintPath = "ProLink.DeviceUI.DatePrintContainterType, ProLink.DeviceUI",
                });
                layout.AddElement(new TextDefinition { Name = "MassTotal", Label = "MassTotal", PrintIf = "IsOffline" });
                // A control without a print item prints the device's value of its item.
                layout.AddElement(new TextDefinition { Name = "Density", Label = "Density" });
                var widget = new WidgetDefinition { Name = "PrintedWidget", Label = "Print", CanPrint = true };
                widget.AddElement(layout);
                device.DeviceConfiguration.GetSection("widgetSection").AddElement(widget);

                PrintGroup group = Assert.Single(new Report { Context = device.Context }.Groups(), g => g.Name == "PrintedWidget");
                Assert.Equal(new[] { "MeterVerificationFeature", "Tag_Str8", "Density" }, group.Items.Select(i => i.Name));
                Assert.Equal(new[] { "Meter Verification", "Tag", "Density" }, group.Items.Select(i => i.Label));
                Assert.Equal(new[] { "True", new DateTime(2024, 5, 17).ToShortDateString(), "0.99820" }, group.Items.Select(i => i.Value));
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
