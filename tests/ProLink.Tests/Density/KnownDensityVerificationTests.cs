using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SQLite;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.Density;
using Xunit;

namespace ProLink.Tests.Density
{
    /// <summary>
    /// The known density verification's report on the simulated fork density meter: the values the meter
    /// measured (written here into the simulation) are read through the device's KDVData and KDVDeviceData
    /// groups (ConfigFiles/Density), as the verification's last step reads them, the result is computed and
    /// stored by KDVDataContext in the local database, and read back as the report viewer reads it.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class KnownDensityVerificationTests
    {
        private static ItemValueResultCollection ReadGroup(ClientNDDADevice device, string groupName)
        {
            var items = new ItemCollection();
            foreach (GroupItemName item in device.GetGroup(groupName).ItemList)
            {
                items.Add(new Item(item.Name));
            }
            ItemValueResultCollection values;
            DiagnosticInfoCollection diagnosticInfo;
            Assert.True(StatusCode.IsGood(device.Read(new OperationContext(), items, out values, out diagnosticInfo)));
            return values;
        }

        private static Kdvdata Verify(ClientNDDADevice device, int healthCheckResult, bool temperatureUnstable)
        {
            device.Write("DEN_HealthCheckResult", healthCheckResult);
            device.Write("2_TemperatureStabilityAverageOutofRange", temperatureUnstable);
            device.Write("DEN_K0", 1234.5f);
            Assert.True(new KDVDataContext().FDM_AddReport(Report(device), ReadGroup(device, "KDVDeviceData"), device));

            return new KDVDataContext().GetLatestReport(device.Identity.DeviceModel, "1234567", "1001");
        }

        private static ItemValueResultCollection Report(ClientNDDADevice device)
        {
            ItemValueResultCollection report = ReadGroup(device, "KDVData");
            // The customer page's fields, which the last step adds to the report.
            foreach (string name in new[] { "InstrumentOwner", "Company", "TestName", "ContactName", "Telephone", "Note" })
            {
                report.Add(new ItemValueResult(new ItemIdentifier(name)) { Value = name + "-1" });
            }
            return report;
        }

        [Fact]
        public void Report_IsComputedFromTheMeterStoredAndReadBack()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                Kdvdata passed = Verify(device, (int)HealthCheckResultValues.Passed, false);
                Assert.Equal("Pass", passed.KdvrEsult);
                Assert.Equal("Pass", passed.TemperatureStabilityAverageFailurebit2);
                Assert.Equal("1234.5", passed.DensityK0);
                Assert.Equal("Company-1", passed.Company);
                Dictionary<string, string> deviceData = new KDVDataContext().GetDeviceDataCollection(passed.ID);
                Assert.Equal("998.2", deviceData["LineDensity"]);

                // A failed check with an unstable temperature is stored as such, as the newest report.
                Kdvdata failed = Verify(device, (int)HealthCheckResultValues.Failed, true);
                Assert.NotEqual(passed.ID, failed.ID);
                Assert.Equal("Fail", failed.KdvrEsult);
                Assert.Equal("Fail", failed.TemperatureStabilityAverageFailurebit2);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void Report_ThatFailedToSave_IsNotWrittenByALaterSave()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                var context = new KDVDataContext();
                // Another connection holds the database's write lock while the report is saved.
                using (var other = new SQLiteConnection(ConfigurationSettings.AppSettings["DBConnectionString"]))
                {
                    other.Open();
                    using (other.BeginTransaction())
                    {
                        Assert.False(context.FDM_AddReport(Report(device), ReadGroup(device, "KDVDeviceData"), device));
                    }
                }
                string failedId = context._kDVData.ID;
                context.Save();
                Assert.DoesNotContain(new KDVDataContext().GetCollection(device.Identity.DeviceModel, "1234567", "1001"), r => r.ID == failedId);
            }
            finally
            {
                device.Stop();
            }
        }

        [Fact]
        public void Reference_Code7_IsKnownDensityFluid0()
        {
            ClientNDDADevice device = DensityMeter.ConnectDevice();
            try
            {
                // The first page of the verification, read from a meter whose reference is code 7.
                var widget = new DeviceWidget(device.Context)
                {
                    Device = device,
                    ResourceProvider = device.ResourceProvider,
                    Definition = device.DeviceConfiguration.GetWidgetDefinition("KnownDensityVerificationScreen1"),
                };
                foreach (string name in new[] { "Elevation_Knw_Density", "Elevation_KnownDensity", "Elevation_KnownDensityUnit" })
                {
                    widget.BindableItemCollection.Add(new DataItem(device.GetDataItemDefinition(name), device, device.ResourceProvider));
                }
                widget.RegisterMediator(new WidgetMediatorDefinition
                {
                    Name = "KnownDensityVerificationScreen1Mediator",
                    Type = "ProLink.Density.KnownDensityVerificationScreen1Mediator, ProLink.Density"
                });
                device.Write("Elevation_Knw_Density", 7);
                widget.RefreshSync();

                // Codes 7, 8 and 9 are the known density fluids 0, 1 and 2.
                Assert.Equal(0, Convert.ToInt32(widget.GetValue("Elevation_KnownDensity")));
                Assert.Equal(1, Convert.ToInt32(widget.GetValue("Elevation_KnownDensityUnit")));
                // The page's Next joins the value's and the unit's names to find the code it writes.
                string name0 = device.NDDADeviceConfiguration.GetEnumeration("Elevation_KnowDensityEnumeration").GetItemMatchingValue("0").Name;
                string fluid = device.NDDADeviceConfiguration.GetEnumeration("Elevation_KnowDensityUnitEnumeration").GetItemMatchingValue("1").Name;
                Assert.Equal("7", device.NDDADeviceConfiguration.GetEnumeration("Elevation_Knw_DensityEnumeration").GetItemMatchingName(name0 + fluid).Value);
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
