using System.IO;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Tests.Infrastructure;
using Unity;
using Xunit;

namespace ProLink.Tests.Connection
{
    /// <summary>
    /// ConfigFiles/DefaultConnection.ini, the guided screens' last connection settings, as their view model
    /// (DeviceCommunicationViewModel) loads and saves it: the keys of its control names in the section named by
    /// the resource "ConnectionSetting", through IniFile.
    /// </summary>
    public class DefaultConnectionTests
    {
        [Fact]
        public void DefaultConnectionIni_ReadsTheServicePortStartAndTakesSavedValuesBack()
        {
            string path = ProLinkPath.GetAbsoultePath("DefaultConnection.ini");
            string section = StartRegistrations.Create().Resolve<IResourceProvider>().GetString("ConnectionSetting");
            string shipped = File.ReadAllText(path);
            try
            {
                var ini = new IniFile(path);
                // The service port (protocol 2) at 38400 baud (position 5), address 111; no port is saved, so the
                // screen takes the first one found.
                Assert.Equal(new[] { "2", "5", "111", "True", "M.RESET", "" },
                    new[] { "Protocol", "BaudRate", "Address", "rbAddress", "DeviceTag", "SerialPort" }.Select(key => ini.ReadValue(section, key)));

                // As SaveSettings writes: every key, a null port name removing the key.
                ini.WriteValue(section, "Protocol", "3");
                ini.WriteValue(section, "SerialPort", "/dev/ttyS1");
                ini.WriteValue(section, "DeviceTag", null);

                var reread = new IniFile(path);
                Assert.Equal(new[] { "3", "/dev/ttyS1", "", "111" },
                    new[] { "Protocol", "SerialPort", "DeviceTag", "Address" }.Select(key => reread.ReadValue(section, key)));
                Assert.Single(File.ReadAllLines(path), line => line.StartsWith("["));
            }
            finally
            {
                File.WriteAllText(path, shipped);
            }
        }
    }
}
