using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using NLog;
using NLog.Config;
using NLog.Targets;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Tests.Density;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests.Features
{
    /// <summary>
    /// The feature names a device family's code asks (IsFeatureEnabled("..."), IsFeatureSetMatch("...")), each registered
    /// in the family's featureSection (ConfigFiles) and answered by its class without a throw or a logged error, on each
    /// simulated device of the family; and a licence feature that follows the device's licence word. In the job test's
    /// collection: both set NLog's configuration.
    /// </summary>
    [Collection("OfflineDatabase")]
    public class FeatureRegistrationTests
    {
        private static readonly Regex Ask = new Regex("IsFeature(?:Enabled|SetMatch)\\s*\\(\\s*\"([^\"]*)\"");

        /// <summary>Names the dashboard's totals ask only on vendor 38 devices (the Pelvato family's).</summary>
        private static readonly string[] VendorThirtyEightOnly = { "IsTotalAResettable", "IsTotalBResettable", "IsTotalCResettable" };

        private static string Root()
        {
            string dir = AppContext.BaseDirectory;
            while (dir != null && !File.Exists(Path.Combine(dir, "ProLink.sln")))
            {
                dir = Path.GetDirectoryName(dir);
            }
            Assert.NotNull(dir);
            return dir;
        }

        /// <summary>The part's source files that its project builds (those its Compile Remove entries leave).</summary>
        private static IEnumerable<string> Sources(string part)
        {
            string folder = Path.Combine(Root(), part);
            var removed = Directory.GetFiles(folder, "*.csproj")
                .SelectMany(project => Regex.Matches(File.ReadAllText(project), "<Compile Remove=\"([^\"]+)\"").SelectMany(m => m.Groups[1].Value.Split(';')))
                .Select(entry => entry.Trim().Replace('\\', '/').Replace("**", "")).ToList();
            bool Built(string file)
            {
                string path = Path.GetRelativePath(folder, file).Replace('\\', '/');
                return !removed.Any(entry => entry.EndsWith("/") ? path.StartsWith(entry) : path == entry);
            }
            return Directory.GetFiles(Path.Combine(folder, "src"), "*.cs", SearchOption.AllDirectories).Where(Built);
        }

        private static SortedSet<string> Asked(IEnumerable<string> files)
        {
            var names = new SortedSet<string>();
            foreach (string file in files)
            {
                foreach (Match ask in Ask.Matches(File.ReadAllText(file)))
                {
                    names.UnionWith(Regex.Matches(ask.Groups[1].Value, "\\w+").Select(m => m.Value).Where(n => n != "And" && n != "Or" && n != "Not"));
                }
            }
            return names;
        }

        private sealed class LoggedErrors : Target
        {
            private readonly Thread _Thread = Thread.CurrentThread;
            public readonly List<string> Errors = new List<string>();

            protected override void Write(LogEventInfo logEvent)
            {
                if (Thread.CurrentThread == _Thread && logEvent.Level >= LogLevel.Error && logEvent.LoggerName != typeof(ProLink.StringProvider.ResourceProvider).FullName)
                {
                    Errors.Add(logEvent.FormattedMessage + " " + logEvent.Exception);
                }
            }
        }

        /// <summary>Each name is registered, its class is built, and it answers without a throw or a logged error.</summary>
        private static void AssertAnswered(ClientNDDADevice device, IEnumerable<string> names)
        {
            var logged = new LoggedErrors();
            var configuration = new LoggingConfiguration();
            configuration.AddRuleForAllLevels(logged);
            LogManager.Configuration = configuration;
            var problems = new List<string>();
            try
            {
                // The licence service DeviceUI.InitializeContext gives the context, as the start registers it.
                device.Context.LicenseService = StartRegistrations.Create().Resolve<ILicenseService>();
                foreach (string name in names)
                {
                    try
                    {
                        if (device.GetOrCreateFeature(name) == null)
                        {
                            problems.Add(name + " is not registered or its class is not built");
                        }
                        device.IsFeatureEnabled(name);
                    }
                    catch (Exception error)
                    {
                        problems.Add(name + " throws " + error);
                    }
                }
            }
            finally
            {
                LogManager.Configuration = null;
                device.Stop();
            }
            problems.AddRange(logged.Errors);
            Assert.True(problems.Count == 0, string.Join(Environment.NewLine, problems));
        }

        [Fact]
        public void TransmitterFamily_EachNameItsCodeAsks_IsRegisteredAndAnswered()
        {
            // The simulated transmitter and its 5700, and the code they run: the GALRAVIO device classes, the jobs and
            // screens of ProLink.DeviceUI and ProLink.Controls, and Core.
            SortedSet<string> names = Asked(new[] { "GALRAVIO.Device", "ProLink.DeviceUI", "ProLink.Core", "ProLink.Controls" }.SelectMany(Sources));
            names.ExceptWith(VendorThirtyEightOnly);
            Assert.Contains("IsChannelAPrimarymAOutput", names);
            AssertAnswered(SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=52;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;Protocol=2;"), names);
            AssertAnswered(SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=70;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;Protocol=1;"), names);
        }

        [Fact]
        public void DensityMeters_EachNameTheirCodeAsks_IsRegisteredAndAnswered()
        {
            // The density meters' code: ProLink.Density (its features apart, which ask only once registered), the
            // ProLink.DeviceUI classes their menus name, Core, and the device class and its controller.
            string root = Root();
            var files = Sources("ProLink.Density").Where(f => !File.ReadAllText(f).Contains(": FeatureBase")).ToList();
            var deviceUi = Directory.GetFiles(Path.Combine(root, "ConfigFiles", "Density"), "*.xml")
                .SelectMany(f => Regex.Matches(File.ReadAllText(f), "ProLink\\.DeviceUI\\.(\\w+), ProLink\\.DeviceUI").Select(m => m.Groups[1].Value + ".cs"))
                .Concat(new[] { "GALRAVIODevice.cs" }).ToHashSet();
            files.AddRange(Sources("ProLink.DeviceUI").Where(f => deviceUi.Contains(Path.GetFileName(f))));
            files.AddRange(Sources("ProLink.Core"));
            files.Add(Path.Combine(root, "ProLink.Controls", "src", "DeviceUI.cs"));
            SortedSet<string> names = Asked(files);
            Assert.Contains("IsEnhancedCoreConnected", names);
            AssertAnswered(DensityMeter.ConnectDevice(), names);
            AssertAnswered(DensityMeter.ConnectDevice(DensityMeter.GasBoard), names);
        }

        /// <summary>
        /// Reads the item, as the program's subscriptions read it, and gives the device the time to tell its features of
        /// the change (it does so on its own thread); returns the answer then, or the old one if none came.
        /// </summary>
        private static bool AfterRead(ClientNDDADevice device, string item, Func<bool> answer)
        {
            bool before = answer();
            device.ReadValue<uint>(item);
            for (int wait = 0; wait < 100 && answer() == before; wait++)
            {
                Thread.Sleep(50);
            }
            return answer();
        }

        /// <summary>
        /// A permanent licence is the device's bit in FeatureKeyCodePermanentLicense: without it the channel is not
        /// licensed, and the feature follows the word as the device reports it; the temporary licence stays off.
        /// </summary>
        [Fact]
        public void PermanentChannelLicence_FollowsTheDevicesLicenceWord()
        {
            ClientNDDADevice device = SimulatedDevices.Connect(
                "CONNECTION_TYPE=galravio.simulation;DEVICE_TYPE_CODE=70;ADDRESS=1;VERSION=63;PORT=SIMULATION;FEATURE_KEY=0;VENDOR=31;Protocol=1;");
            try
            {
                Assert.False(device.IsFeatureEnabled("IsChannelAPermanentlyLicensed"));
                Assert.True(StatusCode.IsGood(device.Write("FeatureKeyCodePermanentLicense", 65536)));
                Assert.True(AfterRead(device, "FeatureKeyCodePermanentLicense", () => device.IsFeatureEnabled("IsChannelAPermanentlyLicensed")));
                Assert.False(device.IsFeatureEnabled("IsChannelBPermanentlyLicensed"));
                Assert.False(device.IsFeatureEnabled("IsChannelATemporarlyLicensed"));
                Assert.True(StatusCode.IsGood(device.Write("FeatureKeyCodePermanentLicense", 0)));
                Assert.False(AfterRead(device, "FeatureKeyCodePermanentLicense", () => device.IsFeatureEnabled("IsChannelAPermanentlyLicensed")));
            }
            finally
            {
                device.Stop();
            }
        }
    }
}
