using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using ProLink.Core;

namespace ProLink.Tests.HART
{
    /// <summary>
    /// The meter stand-in on HART: stubs/HartSlave/hart_slave.py (Debian's python3-serial) on the
    /// meter end of a socat serial pair whose host end the program opens. Both are ended on Dispose.
    /// </summary>
    public sealed class HartStandIn : IDisposable
    {
        private readonly string _Folder = Path.Combine(Path.GetTempPath(), "prolink-hart-" + Guid.NewGuid().ToString("N"));
        private readonly Process _Socat;
        private readonly Process _Slave;

        /// <param name="arguments">More of the slave's options, e.g. the identity of another meter (--vendor, --device-type).</param>
        public HartStandIn(int pollingAddress = 0, string arguments = "")
        {
            Directory.CreateDirectory(_Folder);
            _Socat = Process.Start(new ProcessStartInfo("socat",
                $"-d pty,raw,echo=0,link={HostEnd} pty,raw,echo=0,link={MeterEnd}") { UseShellExecute = false });
            var timer = Stopwatch.StartNew();
            while (!(File.Exists(HostEnd) && File.Exists(MeterEnd)) && timer.ElapsedMilliseconds < 10000)
            {
                Thread.Sleep(20);
            }
            string script = Path.Combine(RepositoryRoot(), "stubs", "HartSlave", "hart_slave.py");
            _Slave = Process.Start(new ProcessStartInfo("/usr/bin/python3", $"\"{script}\" \"{MeterEnd}\" --address {pollingAddress} {arguments}")
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            });
            _Slave.ErrorDataReceived += (sender, e) => { };
            _Slave.BeginErrorReadLine();
            string line = _Slave.StandardOutput.ReadLine();
            if (line != "ready")
            {
                throw new InvalidOperationException("The HART slave did not start: " + line);
            }
        }

        /// <summary>The end of the serial pair the program opens.</summary>
        public string HostEnd => Path.Combine(_Folder, "host");

        private string MeterEnd => Path.Combine(_Folder, "meter");

        /// <summary>The meter sends its next answers with a wrong check byte.</summary>
        public void CorruptNextAnswers(int count)
        {
            _Slave.StandardInput.WriteLine("corrupt " + count);
            _Slave.StandardInput.Flush();
        }

        /// <summary>
        /// Connection properties as the connection screens give them for a Bell 202 modem: 1200 baud,
        /// odd parity, one stop bit, primary master.
        /// </summary>
        public NamedProperties ConnectionProperties(string addressSet, string connectionType = "galravio.hart.serial.bel202")
        {
            return new NamedProperties
            {
                ["CONNECTION_TYPE"] = connectionType,
                ["PORT"] = HostEnd,
                ["BAUDRATE"] = "1200",
                ["PARITY"] = "1",
                ["STOP_BITS"] = "0",
                ["MASTER_TYPE"] = "1",
                ["TOGGLES_RTS"] = "false",
                ["ADDRESS_SET"] = addressSet,
                ["MAX_TIMEOUT"] = "3000",
            };
        }

        private static string RepositoryRoot()
        {
            var folder = new DirectoryInfo(AppContext.BaseDirectory);
            while (folder != null && !Directory.Exists(Path.Combine(folder.FullName, "stubs", "HartSlave")))
            {
                folder = folder.Parent;
            }
            return folder?.FullName ?? throw new DirectoryNotFoundException("stubs/HartSlave");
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
                Directory.Delete(_Folder, true);
            }
        }
    }
}
