/*
 * Each test writes a saved configuration to the temp folder by splicing identity and value XML
 * into the shipped template. It then opens the file with FileToDeviceUploadHelpers and checks what
 * the helper exposes: the device identity, the dataValueSection elements, and the lookup lists the
 * transfer keeps for curve, sensor and alert items. A path that does not exist must make the
 * constructor throw.
 */
using System.IO;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Util;
using Xunit;

namespace ProLink.Tests.Controls
{
    /// <summary>
    /// Restoring a saved configuration: the file in the form XmlDeviceDataUpload saves (ConfigFiles'
    /// DeviceDataTemplate.xml with the device's identity and ItemValue / LinearIndexItem elements), read by
    /// FileToDeviceUploadHelpers through the program's configuration loader, as the restore screens read it.
    /// </summary>
    public class ConfigurationFileTests
    {
        /// <summary>
        /// Inserts each fragment right after the opening tag of its section, so the template must
        /// contain both tags exactly as written, with no attributes. A GUID in the file name keeps
        /// tests from writing to the same file.
        /// </summary>
        private static string SavedFile(string deviceInfo, string values)
        {
            string template = File.ReadAllText(ProLinkPath.GetAbsoultePath("Repositories/DeviceDataTemplate.xml"));
            string text = template
                .Replace("<deviceInfoSection>", "<deviceInfoSection>" + deviceInfo)
                .Replace("<dataValueSection>", "<dataValueSection>" + values);
            string path = Path.Combine(Path.GetTempPath(), "ProLinkSaved_" + System.Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, text);
            return path;
        }

        /// <summary>
        /// Vendor, device type, name and version items. The first test reads them back as
        /// VendorCode 31, DeviceTypeCode 52, DeviceName "Simulated" and SoftwareRevision 63.
        /// </summary>
        private const string Identity =
            "<ItemValue name=\"VENDOR\" value=\"31\" /><ItemValue name=\"DEVICE_TYPE_CODE\" value=\"52\" />" +
            "<ItemValue name=\"DEVICE_NAME\" value=\"Simulated\" /><ItemValue name=\"VERSION\" value=\"63\" />";

        [Fact]
        public void SavedFile_IdentityAndValuesAreReadThroughTheLoader()
        {
            string path = SavedFile(Identity,
                "<ItemValue name=\"Tag_Str8\" value=\"FT-202\" Modbus=\"5\" /><ItemValue name=\"MassFlowUnit\" value=\"75\" />" +
                "<LinearIndexItem name=\"Curve0\" indexItemName=\"Curve\" value=\"1.25\"><ItemValue name=\"CurveIndex\" value=\"0\" /></LinearIndexItem>");
            var file = new FileToDeviceUploadHelpers(path);

            Assert.Equal(31, file.DeviceIdentity.VendorCode);
            Assert.Equal(52, file.DeviceIdentity.DeviceTypeCode);
            Assert.Equal(63, file.DeviceIdentity.SoftwareRevision);
            Assert.Equal("Simulated", file.DeviceIdentity.DeviceName);

            // The values section holds one element per top-level value. The LinearIndexItem counts
            // as a single element, with its CurveIndex nested inside it, which gives three in all.
            ProLink.Core.Configuration.Section values = file.Configuration.GetSection("dataValueSection");
            var tag = (ItemValueDefinition)values.GetElement("Tag_Str8");
            Assert.Equal("FT-202", tag.Value);
            // An element's TypeOf is its XML element name.
            Assert.Equal("ItemValue", tag.TypeOf);
            Assert.Equal("75", ((ItemValueDefinition)values.GetElement("MassFlowUnit")).Value);
            var indexed = Assert.IsType<IndexItemDefintion>(values.GetElement("Curve0"));
            Assert.Equal("Curve", indexed.IndexItemName);
            Assert.Equal("0", ((ItemValueDefinition)indexed.GetElement("CurveIndex")).Value);
            Assert.Equal(3, values.GetElementCount());
        }

        [Fact]
        public void SavedFile_CurveSensorAndSeverityValuesAreKeptUnderTheTransfersNames()
        {
            string path = SavedFile(Identity,
                "<ItemValue name=\"K1\" value=\"1.5\" CurveIndex=\"0\" /><ItemValue name=\"K1\" value=\"2.5\" CurveIndex=\"3\" />" +
                "<ItemValue name=\"Density\" value=\"0.9\" SensorIndex=\"1\" />" +
                "<ItemValue name=\"Drive_Severity\" value=\"2\" AlertIndex=\"7\" />");
            var file = new FileToDeviceUploadHelpers(path);

            Assert.Equal("1.5", file._cmItemsList["K1//*CurveNumber0"]);
            Assert.Equal("2.5", file._cmItemsList["K1//*CurveNumber3"]);
            // A SensorIndex item gets SensorIndexNumber and the index appended to its name, so
            // Density with index 1 gives DensitySensorIndexNumber1. An AlertIndex item keeps its
            // plain name.
            Assert.Equal("0.9", file.SensorIndexItemsList["DensitySensorIndexNumber1"]);
            Assert.Equal("2", file.AlertSeverityItemsList["Drive_Severity"]);
            // With add set, AddOrDeleteCurveNumber appends the curve number to a bare name and
            // replaces an existing suffix rather than stacking a second one. With delete set, it
            // strips the suffix back to K1.
            Assert.Equal("K1//*CurveNumber3", file.AddOrDeleteCurveNumber("K1", true, false, 3));
            Assert.Equal("K1//*CurveNumber3", file.AddOrDeleteCurveNumber("K1//*CurveNumber0", true, false, 3));
            Assert.Equal("K1", file.AddOrDeleteCurveNumber("K1//*CurveNumber0", false, true, 0));
        }

        [Fact]
        public void SavedFile_ThatIsMissing_IsRefused()
        {
            // The constructor itself throws for a missing file; no later call is needed to see the
            // error.
            Assert.Throws<FileNotFoundException>(() => new FileToDeviceUploadHelpers(Path.Combine(Path.GetTempPath(), "NoSuchSavedFile.xml")));
        }
    }
}
