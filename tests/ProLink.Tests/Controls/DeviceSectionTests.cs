using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Tests.DeviceUI;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// The sections the simulated transmitter's screens read (ConfigFiles/Simulation/SimulatedTransmitterSections.xml and
    /// SimulatedTransmitterScreenItems.xml), taken through the logic under the screens that loads without WPF: the alert
    /// widget's items (AlertDeviceWidget and its Alert need WPF, so its group is read and its items subscribed as
    /// AlertWidget subscribes them), the process variable widget's default variables (GetDefaultPV's groups and
    /// priorities), and save then restore of the configuration on the save and restore widget's data path: the save
    /// through DeviceDataTransfer from LiveDeviceDataDownload to XmlDeviceDataUpload, the restore's file read by
    /// XmlDeviceDataDownload and written as LiveDeviceDataUpload writes it (whose Write method names WPF types), and the
    /// transmitter revision as DownloadDeviceinfo gives it.
    /// </summary>
    public class DeviceSectionTests
    {
        private static void WaitFor(Func<bool> condition)
        {
            DateTime end = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < end)
            {
                Thread.Sleep(50);
            }
            Assert.True(condition());
        }

        [Fact]
        public void RaisedAlert_ReachesTheAlertWidgetWithTheSeverityOfItsGroup()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                List<AlertDefinition> alerts = device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget").Children.OfType<AlertDefinition>().ToList();
                Assert.Contains(alerts, a => a.ActiveItemName == "A002_CPRAMFailure_Active");

                // As AlertWidget opens it: the widget of the dashboard, and each alert's active, acknowledge and
                // severity items bound (GetORCreateDataItem) and subscribed.
                var widget = new DeviceWidget(device.Context) { Definition = device.DeviceConfiguration.GetWidgetDefinition("AlertWidget") };
                widget.Initialize();
                foreach (AlertDefinition alert in alerts)
                {
                    // AlertDeviceWidget.Initialize takes an alert's first child as its action set.
                    Assert.IsType<AlertActionsDefinition>(alert.Children[0]);
                    Assert.NotNull(widget.GetOrCreateBindableDataItem(alert.ActiveItemName));
                    Assert.NotNull(widget.GetOrCreateBindableDataItem(alert.AcknowledgeItemName));
                    Assert.NotNull(widget.GetOrCreateBindableDataItem(alert.SeverityItemName));
                }
                widget.Subscribe();
                WaitFor(() => false.Equals(widget.GetValue("A002_CPRAMFailure_Active")));

                Assert.True(StatusCode.IsGood(device.Write("A002_CPRAMFailure_Active", true)));
                WaitFor(() => true.Equals(widget.GetValue("A002_CPRAMFailure_Active")));

                // The alert widget lists an alert while it is active or not acknowledged, under the group of its
                // severity: on this transmitter 2 is AlertFailedWidget (0 maintenance, 1 advisory), A002's; A033 is 1.
                foreach (AlertDefinition alert in alerts)
                {
                    bool listed = Convert.ToBoolean(widget.GetValue(alert.ActiveItemName)) || !Convert.ToBoolean(widget.GetValue(alert.AcknowledgeItemName));
                    Assert.Equal(alert.ActiveItemName == "A002_CPRAMFailure_Active", listed);
                    Assert.Equal(alert.ActiveItemName == "A033_TubeNotFull_Active" ? 1 : 2, Convert.ToInt32(widget.GetValue(alert.SeverityItemName)));
                }
                widget.Close();
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void ProcessVariableWidget_DefaultsFollowThePrioritiesOfItsGroups()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                // SetupUI: the three gauges from ProcessVariables, the six cells below from AllProcessVariables; each
                // slot takes (GetDefaultPV) the first item whose priority, from the slot after the previous one up to
                // its group's element count, the device's group holds.
                Section groups = device.DeviceConfiguration.GetSection("groupSection");
                var defaults = new List<string>();
                int start = 1;
                for (int slot = 1; slot <= 9; slot++)
                {
                    string groupName = slot <= 3 ? "ProcessVariables" : "AllProcessVariables";
                    Group group = device.GetGroup(groupName);
                    IConfigurationElement element = groups.GetElement(groupName);
                    string found = "NoneOption";
                    for (int priority = start; priority <= element.GetElementCount(); priority++)
                    {
                        GroupItemDefinition item = element.Children.OfType<GroupItemDefinition>()
                            .FirstOrDefault(i => i.Priority == priority.ToString() && group.ItemList.Contains(i.Name));
                        if (item != null)
                        {
                            found = item.Name;
                            start = priority;
                            break;
                        }
                    }
                    start++;
                    defaults.Add(found);
                }

                Assert.Equal(new[] { "MassFlowRate", "Density", "Temperature", "VolumeFlowRate", "MassTotal", "BatchTotal",
                    "DiscreteBatchCurrentTotal", "PrimarymAOutputActual", "NoneOption" }, defaults);
                // Data logging and trends offer the device's variables.
                Assert.Contains(device.GetGroup("ProcessVars").ItemList.Cast<GroupItemName>(), i => i.Name == "MassFlowRate" && i.Label == "Mass Flow Rate");
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void SaveThenRestore_BringsBackAChangedItem_WithTheDeviceInfoComplete()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            string path = Path.Combine(Path.GetTempPath(), "ProLinkSaved_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // The identity GALRAVIODevice completes when it starts: its name, the vendorName of its deviceInformation
                // entry and a display name.
                device.Identity.DeviceName = device.DeviceName;
                device.Identity.VendorName = DeviceRegistry.Configuration.GetDeviceInformation("31", "52").VendorName;
                device.Identity.DisplayName = device.DeviceName;
                // Every item of the save and restore widget's tree (the uploadDownloadSection), as all are ticked.
                List<string> items = device.NDDADeviceConfiguration.GetSection("uploadDownloadSection").Children.OfType<ElementDefinition>()
                    .SelectMany(g => g.Children.OfType<UpDownItemDefinition>()).Select(i => i.Name).ToList();
                Assert.Contains("Tag_Str8", items);
                Assert.True(StatusCode.IsGood(device.Write("Tag_Str8", "FT-101")));
                Assert.True(StatusCode.IsGood(device.Write("MassFlowUnit", 75)));

                // The save, as UploadDownloadModel.StartOperation runs it.
                var engine = new DeviceDataTransfer(new LiveDeviceDataDownload(device), new XmlDeviceDataUpload(device, device.ResourceProvider, path));
                var statuses = new List<TransferEventArgs>();
                var completed = new ManualResetEventSlim();
                engine.DataTransferStatus += statuses.Add;
                engine.DataTransferCompleted += e => completed.Set();
                var collection = new ItemValueCollection();
                items.ForEach(item => collection.Add(new ItemValue(item)));
                engine.SetCollection(collection);
                engine.Start();
                Assert.True(completed.Wait(TimeSpan.FromSeconds(60)));
                Assert.Equal(items, statuses.Where(t => StatusCode.IsGood(t.StatusCode)).Select(t => t.ItemName));

                // The device info runs past the software revision to its last entry (the transmitter's ETO number).
                XElement saved = XDocument.Load(path).Root;
                List<string> info = saved.Element("deviceInfoSection").Elements("ItemValue").Select(e => (string)e.Attribute("name")).ToList();
                Assert.Equal(new[] { "VENDOR", "VENDOR_NAME", "DEVICE_TYPE_CODE", "DEVICE_NAME", "VERSION" }, info.Take(5));
                Assert.Contains("SOFTWARE_REVISION", info);
                Assert.Contains("DeviceFeatures", info);
                Assert.Equal("Transmitter_ETO_Number", info.Last());
                Assert.Equal(items, saved.Element("dataValueSection").Elements("ItemValue").Select(e => (string)e.Attribute("name")));

                Assert.True(StatusCode.IsGood(device.Write("Tag_Str8", "CHANGED")));
                Assert.True(StatusCode.IsGood(device.Write("MassFlowUnit", 70)));

                // The restore's source reads the file's values as the device's types; LiveDeviceDataUpload writes plain
                // items to the device in one batch (its Write also holds the multi-drop message box, which needs WPF).
                var request = new UploadDownloadItemCollection();
                items.ForEach(item => request.Add(new UploadDownloadItem(item)));
                UploadDownloadResultItemCollection values;
                DiagnosticInfoCollection diagnostics;
                var source = new XmlDeviceDataDownload(device, device.ResourceProvider, new FileToDeviceUploadHelpers(path));
                Assert.True(StatusCode.IsGood(source.Read(request, out values, out diagnostics)));
                var restore = new ItemValueCollection();
                foreach (UploadDownloadResultItem value in values)
                {
                    restore.Add(new ItemValue(value.ItemName, value.Value));
                }
                ItemResultCollection results;
                Assert.True(StatusCode.IsGood(device.Write(new OperationContext(), restore, out results, out diagnostics)));

                Assert.Equal("FT-101", device.ReadValue<string>("Tag_Str8"));
                Assert.Equal(75, device.ReadValue<int>("MassFlowUnit"));
            }
            finally
            {
                device.Stop();
                File.Delete(path);
            }
        }

        [Fact]
        public void TransmitterRevision_ShowsTheOldStyleRevisionInTenths()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            try
            {
                // A newer version number equal to the old revision: the old one-decimal form, 36 as "3.6x".
                Assert.True(StatusCode.IsGood(device.Write("TransmitterSoftwareRevision", 36)));
                Assert.True(StatusCode.IsGood(device.Write("TransmitterSoftwareVersionNumber", 36)));
                Assert.Equal("3.6x", new DownloadDeviceinfo(device, device.ResourceProvider).GetTransmitterRevision());
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void Restore_ACurveWithoutItsOwnEntry_TakesTheFilesValue_NotTheOtherCurves()
        {
            ClientNDDADevice device = MeterVerificationTests.Connect();
            string path = Path.Combine(Path.GetTempPath(), "ProLinkSaved_" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // Curve 0 has its value in the curve list; curve 1 has none and takes the file's MassFlowUnit.
                File.WriteAllText(path, File.ReadAllText(ProLink.Core.Util.ProLinkPath.GetAbsoultePath("Repositories/DeviceDataTemplate.xml")).Replace("<dataValueSection>",
                    "<dataValueSection><ItemValue name=\"MassFlowUnit\" value=\"75\" CurveIndex=\"0\" /><ItemValue name=\"MassFlowUnit\" value=\"70\" />"));
                var request = new UploadDownloadItemCollection { new UploadDownloadItem("MassFlowUnit//*CurveNumber0"), new UploadDownloadItem("MassFlowUnit//*CurveNumber1") };
                UploadDownloadResultItemCollection values;
                DiagnosticInfoCollection diagnostics;
                var source = new XmlDeviceDataDownload(device, device.ResourceProvider, new FileToDeviceUploadHelpers(path));
                Assert.True(StatusCode.IsGood(source.Read(request, out values, out diagnostics)));
                Assert.Equal(new[] { "75", "70" }, values.Select(v => Convert.ToString(v.Value)));
            }
            finally
            {
                device.Stop();
                File.Delete(path);
            }
        }
    }
}
