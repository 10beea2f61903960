/*
 * Runs a Python Modbus slave as the meter the tests talk to, over TCP on loopback or over one end
 * of a socat pseudo-terminal pair. Tcp and Serial are the only ways to build one, and each starts
 * its processes before returning. ConnectionProperties then describes the matching host side, and
 * OpenDataSource builds a data source from those properties through the device registry. Dispose
 * kills the slave and then socat and deletes the temporary folder that holds the pair's links.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.DA.Modbus;

namespace ProLink.Tests.Modbus
{
    /// <summary>
    /// The meter stand-in: stubs/ModbusSlave/modbus_slave.py (Debian's python3-pymodbus) serving
    /// ConfigFiles/Modbus/ModbusRegisters.xml on 127.0.0.1, or on one end of a socat serial pair
    /// whose other end the program opens. Everything it starts is ended on Dispose.
    /// </summary>
    public sealed class ModbusStandIn : IDisposable
    {
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "prolink-modbus-" + Guid.NewGuid().ToString("N"));
        private Process _Socat;
        private Process _Slave;

        public int Port { get; private set; }

        /// <summary>The end of the serial pair the program opens.</summary>
        public string HostEnd => Path.Combine(_Folder, "host");

        /// <summary>The end of the serial pair the meter (or a test acting as one) opens.</summary>
        public string MeterEnd => Path.Combine(_Folder, "meter");

        /// <summary>
        /// Binding a listener to port 0 lets the system pick a free port. The listener is stopped
        /// before the slave starts so the slave can bind that port.
        /// </summary>
        public static ModbusStandIn Tcp()
        {
            var standIn = new ModbusStandIn();
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            standIn.Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            standIn.StartSlave("--tcp " + standIn.Port);
            return standIn;
        }

        /// <summary>A serial pair; with a framer ("rtu" or "ascii") the slave serves its meter end.</summary>
        public static ModbusStandIn Serial(string framer)
        {
            var standIn = new ModbusStandIn();
            Directory.CreateDirectory(standIn._Folder);
            // socat makes two linked raw pseudo-terminals without echo and places symlinks to them
            // at the host and meter paths.
            standIn._Socat = Process.Start(new ProcessStartInfo("socat",
                $"-d pty,raw,echo=0,link={standIn.HostEnd} pty,raw,echo=0,link={standIn.MeterEnd}") { UseShellExecute = false });
            var timer = Stopwatch.StartNew();
            // Waits for socat to create both links, for at most 10 s, checking every 20 ms.
            while (!(File.Exists(standIn.HostEnd) && File.Exists(standIn.MeterEnd)) && timer.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(20);
            }
            // With no framer no slave is started, so a test can open MeterEnd itself and act as
            // the meter.
            if (framer != null)
            {
                standIn.StartSlave($"--serial {standIn.MeterEnd} --framer {framer} --baud 9600");
            }
            return standIn;
        }

        /// <summary>
        /// Starts the slave with the script, the register map and the transport arguments, then
        /// blocks until its first stdout line. Any line other than "ready" throws with that line;
        /// it is empty if the slave exited without output, since ReadLine then returns null.
        /// </summary>
        private void StartSlave(string arguments)
        {
            string script = Path.Combine(RepositoryRoot(), "stubs", "ModbusSlave", "modbus_slave.py");
            string map = ProLinkPath.GetAbsoultePath(Path.Combine("Modbus", "ModbusRegisters.xml"));
            _Slave = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{script}\" \"{map}\" {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            // Reading stderr asynchronously and discarding it keeps a full error pipe from
            // stalling the slave.
            _Slave.ErrorDataReceived += (sender, e) => { };
            _Slave.BeginErrorReadLine();
            string line = _Slave.StandardOutput.ReadLine();
            if (line != "ready")
            {
                throw new InvalidOperationException("The Modbus slave did not start: " + line);
            }
        }

        /// <summary>Connection properties as the connection screens give them.</summary>
        public NamedProperties ConnectionProperties(string connectionType)
        {
            // Both transports share address 1, a 3000 ms timeout and a 246 buffer length.
            var properties = new NamedProperties
            {
                ["CONNECTION_TYPE"] = connectionType,
                ["ADDRESS"] = "1",
                ["ADDRESS_SET"] = "1",
                ["MAX_TIMEOUT"] = "3000",
                ["BufferMaxLength"] = "246",
            };
            // Any connection type containing "tcp" points at loopback and Port; every other type
            // opens HostEnd at 9600 baud.
            if (connectionType.Contains("tcp"))
            {
                properties["START_IPADDRESS"] = "127.0.0.1";
                properties["IPADDRESS"] = "127.0.0.1";
                properties["PORT"] = Port.ToString();
            }
            else
            {
                properties["PORT"] = HostEnd;
                properties["BAUDRATE"] = "9600";
                properties["PARITY"] = "0";
                properties["STOP_BITS"] = "1";
            }
            return properties;
        }

        /// <summary>
        /// A data source on the found device, made the way the device finders make theirs: the
        /// type and register map the channel definition names.
        /// </summary>
        public static IModbusDataSource OpenDataSource(NamedProperties properties, int address)
        {
            // The channel definition named by CONNECTION_TYPE supplies both the data source type
            // and its register map path.
            ChannelDefinition channel = DeviceRegistry.Configuration.GetChannelDefinition((string)properties["CONNECTION_TYPE"]);
            var source = (IModbusDataSource)Activator.CreateInstance(TypeLoader.LoadType(channel.DeviceFinderDataSourceType));
            source.ConfigurationPath = channel.DeviceFinderDataSourceConfigurationPath;
            source.ConnectionProperties = properties;
            source.Identity = new ModbusDeviceIdentity(properties);
            source.Initialize();
            // The address is assigned after Initialize, once the source is set up from the
            // properties.
            source.Address = address;
            return source;
        }

        /// <summary>
        /// Walks up from the test binaries' folder to the first folder that contains
        /// stubs/ModbusSlave, and throws if it reaches the top without one.
        /// </summary>
        private static string RepositoryRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (folder != null && !Directory.Exists(Path.Combine(folder.FullName, "stubs", "ModbusSlave")))
            {
                folder = folder.Parent;
            }
            return folder?.FullName ?? throw new DirectoryNotFoundException("stubs/ModbusSlave");
        }

        public void Dispose()
        {
            foreach (Process process in new[] { _Slave, _Socat })
            {
                if (process != null && !process.HasExited)
                {
                    process.Kill();
                    process.WaitForExit(5000);
                }
                process?.Dispose();
            }
            if (Directory.Exists(_Folder))
            {
                // The recursive delete removes the pair's links along with the folder.
                Directory.Delete(_Folder, true);
            }
        }
    }
}
