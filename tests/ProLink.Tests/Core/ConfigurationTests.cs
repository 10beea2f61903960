/*
 * Each test writes its XML into its own temporary folder, loads it through Configuration and
 * checks the sections, included files and typed elements that come out. The constructor creates
 * the folder and Dispose deletes it with everything inside. xUnit makes a new instance for every
 * test, so no two tests share a folder. The last three tests cover other core pieces: the registry
 * that ships with the program, MinimumMassFlowFormatter's handling of null, and ProLinkContainer
 * resolving an instance by type alone.
 */
using System;
using System.IO;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Configuration;
using Xunit;

namespace ProLink.Tests.Core
{
    public class ConfigurationTests : IDisposable
    {
        /// <summary>
        /// The "N" format gives 32 hex digits with no dashes, so each instance gets a folder name
        /// that no other test uses.
        /// </summary>
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "prolink-config-" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests()
        {
            Directory.CreateDirectory(_Folder);
        }

        public void Dispose()
        {
            Directory.Delete(_Folder, true);
        }

        private string Write(string name, string xml)
        {
            string path = Path.Combine(_Folder, name);
            File.WriteAllText(path, xml);
            return path;
        }

        /// <summary>
        /// The configSections header binds three section names to their handler types. typeSection
        /// then maps the typeof names 'device' and 'dataSources' to element classes. 'unknown' is
        /// left unmapped on purpose, so the tests can check what happens to an element whose type
        /// has no mapping.
        /// </summary>
        private const string Sections =
            "<configSections>" +
            "<section name='typeSection' type='ProLink.Core.Configuration.ConfigurationElementSection, ProLink.Core'/>" +
            "<section name='includeSection' type='ProLink.Core.Configuration.IncludeSection, ProLink.Core'/>" +
            "<section name='deviceSection' type='ProLink.Core.Configuration.ConfigurationElementSection, ProLink.Core'/>" +
            "</configSections>" +
            "<typeSection><add typeof='type' name='device' type='ProLink.Core.DeviceDefinition, ProLink.Core'/>" +
            "<add typeof='type' name='dataSources' type='ProLink.Core.DataSourcesDefinition, ProLink.Core'/></typeSection>";

        [Fact]
        public void Load_ReadsSectionsIncludesAndTypedNestedElements()
        {
            // This file goes into the same folder as main.xml, which names it only by its bare
            // file name in includeSection.
            Write("devices.xml", "<configuration><deviceSection>" +
                "<add typeof='device' name='Included' vendorCode='31' minVersion='2' maxVersion='9'/>" +
                "</deviceSection></configuration>");
            string main = Write("main.xml", "<configuration>" + Sections +
                "<deviceSection>" +
                "<add typeof='device' name='Sim' vendorCode='31' deviceTypeCode='41' minVersion='1' maxVersion='7' offline='false'>" +
                "<add typeof='dataSources' name='DataSources'/>" +
                "</add>" +
                "<add typeof='unknown' name='Skipped'/>" +
                "<add typeof='device' name='Second' simulation='False'/>" +
                "</deviceSection>" +
                "<includeSection><include path='devices.xml'/></includeSection>" +
                "</configuration>");

            var configuration = new Configuration();
            Assert.True(configuration.Load(main));

            Section devices = configuration.GetSection("deviceSection");
            // main.xml's own elements come first and the included file's come after them.
            // 'Skipped' is missing because its typeof 'unknown' has no mapping.
            Assert.Equal(new[] { "Sim", "Second", "Included" }, devices.Children.Select(c => c.Name).ToArray());
            var sim = (DeviceDefinition)devices.GetElement("Sim");
            Assert.Equal("31", sim.VendorCode);
            Assert.Equal(1, sim.MinVersion);
            Assert.Equal(7, sim.MaxVersion);
            // Sim has no simulation attribute, yet IsSimulation is expected true, while Second's
            // simulation='False' reads false.
            Assert.True(sim.IsSimulation);
            Assert.False(sim.IsOffline);
            Assert.False(((DeviceDefinition)devices.GetElement("Second")).IsSimulation);
            Assert.IsType<DataSourcesDefinition>(sim.GetElement("DataSources"));
            // A nested add becomes a child of the element around it, and that element becomes its
            // Parent.
            Assert.Same(sim, sim.GetElement("DataSources").Parent);
            Assert.Equal(0, ((DeviceDefinition)devices.GetElement("Second")).Children.Count);
            Assert.Equal(9, ((DeviceDefinition)devices.GetElement("Included")).MaxVersion);
        }

        [Fact]
        public void Load_MissingFileOrRepeatedLoad_ReturnsFalse()
        {
            string main = Write("main.xml", "<configuration>" + Sections + "</configuration>");
            var configuration = new Configuration();

            // A path that does not exist returns false. A second Load on a Configuration that has
            // already loaded returns false too.
            Assert.False(configuration.Load(Path.Combine(_Folder, "absent.xml")));
            Assert.True(configuration.Load(main));
            Assert.False(configuration.Load(main));
            Assert.NotNull(configuration.GetConfigElementType("device"));
            Assert.Null(configuration.GetConfigElementType("unknown"));
        }

        [Fact]
        public void DeviceRegistry_LoadsTheShippedRegistry()
        {
            // DeviceRegistry.Configuration is static, so this reads the registry that ships with
            // the program, not the temporary files.
            Assert.NotNull(DeviceRegistry.Configuration.GetSection("channelSection"));
            Assert.NotNull(DeviceRegistry.Configuration.GetSection("deviceSection"));
        }

        [Fact]
        public void MinimumMassFlowFormatter_NullAfterAValue_GivesNoText_NotThePreviousValue()
        {
            var formatter = new MinimumMassFlowFormatter();
            Assert.Equal("2.50000", formatter.Format(10, ""));
            // After a value, a null must give an empty string, not the text from the call before.
            Assert.Equal(string.Empty, formatter.Format(null, ""));
        }

        [Fact]
        public void ProLinkContainer_InstanceRegisteredByType_ResolvesByTypeWithoutAName()
        {
            var container = new ProLinkContainer(new Unity.UnityContainer());
            var instance = new MemoryStream();
            // The instance is registered under its type with no name, and the cast to object picks
            // the non-generic overload.
            container.RegisterInstance(typeof(IDisposable), (object)instance);
            Assert.Same(instance, container.Resolve(typeof(IDisposable)));
        }
    }
}
