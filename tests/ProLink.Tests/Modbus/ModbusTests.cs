/*
 * Checks the Modbus stack by the code paths the program uses: ChannelFactory builds a finder or
 * channel from NamedProperties whose CONNECTION_TYPE chooses TCP, RTU or ASCII, and
 * ModbusStandIn.OpenDataSource opens a data source for reading and writing registers by name. Each
 * test starts its own ModbusStandIn with `using`, so it is disposed when the test ends. Data
 * sources and channels are disconnected, shut down or released in `finally` blocks, so a failed
 * assertion still closes them. The RTU CRC test answers the channel from its own thread on the
 * meter end of the serial pair.
 */
using System;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using ProLink.Core;
using ProLink.DA.Modbus;
using Xunit;

namespace ProLink.Tests.Modbus
{
    /// <summary>
    /// Modbus through the program's join: the channel types of DeviceRegistry.xml, ChannelFactory,
    /// the device finders and the register map ConfigFiles/Modbus/ModbusRegisters.xml, against the
    /// meter stand-in (TCP on 127.0.0.1, RTU and ASCII on a socat serial pair).
    /// </summary>
    public class ModbusTests
    {
        /// <summary>
        /// Connection type name given to ConnectionProperties by every TCP test.
        /// </summary>
        private const string Tcp = "galravio.modbus.serial.tcp";

        /// <summary>
        /// Find is expected to finish before it returns, which the IsInProgress check confirms;
        /// Assert.Single fails when no device or more than one is found and otherwise returns the
        /// one meter.
        /// </summary>
        private static DeviceIdentity FindMeter(NamedProperties properties)
        {
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties);
            finder.Initialize(properties);
            finder.Find();
            Assert.False(finder.IsInProgress());
            return Assert.Single(finder.GetDeviceList());
        }

        /// <summary>
        /// Reads one item by name; a bad status fails the test with the item name and status in the
        /// message. The value comes back boxed with the register's own type, so callers compare
        /// against 12.5f or (ushort)250, because a plain int 250 would not be Equal to a boxed
        /// ushort.
        /// </summary>
        private static object Read(IDataSource source, string name)
        {
            StatusCode status = source.Read(new OperationContext(), new Item(name), out ItemValueResult result, out DiagnosticInfo diagnosticInfo);
            Assert.True(StatusCode.IsGood(status), name + ": " + status);
            return result.Value;
        }

        /// <summary>
        /// Returns the status without asserting it, so a test can check for a specific error code,
        /// as the refused write below does.
        /// </summary>
        private static StatusCode Write(IDataSource source, string name, object value)
        {
            return source.Write(new OperationContext(), new ItemValue(name, value), out ItemResult result, out DiagnosticInfo diagnosticInfo);
        }

        [Fact]
        public void Tcp_FinderIdentifiesTheMeterAndAFloatProcessVariableReads()
        {
            using var standIn = ModbusStandIn.Tcp();
            NamedProperties properties = standIn.ConnectionProperties(Tcp);

            DeviceIdentity meter = FindMeter(properties);

            Assert.Equal(1, meter.Address);
            Assert.Equal(250, meter.DeviceTypeCode);
            Assert.Equal(2, meter.BoardType);
            Assert.Equal("METER-01", meter.DeviceTag);
            Assert.Equal(31, meter.VendorCode);
            Assert.Equal(52, meter.SoftwareRevision);
            Assert.Equal("ModbusMeter250", meter.DeviceModel);

            // Opens at the address the finder reported, so the reads go to the meter that was
            // identified.
            IModbusDataSource source = ModbusStandIn.OpenDataSource(properties, meter.Address);
            try
            {
                Assert.Equal(12.5f, Read(source, "MassFlowRate"));
                Assert.Equal(21.75f, Read(source, "Temperature"));
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void Tcp_FinderReportsNoPollErrorWhenTheMeterIsFound()
        {
            using var standIn = ModbusStandIn.Tcp();
            NamedProperties properties = standIn.ConnectionProperties(Tcp);
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties);
            finder.Initialize(properties);
            finder.Find();

            Assert.Single(finder.GetDeviceList());
            Assert.Empty(finder.GetErrors());
        }

        [Fact]
        public void Tcp_WrittenHoldingRegisterReadsBack_AndAnExceptionResponseIsTheCallersError()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties(Tcp), 1);
            try
            {
                Assert.True(StatusCode.IsGood(Write(source, "MassFlowCutoff", 0.25f)));
                Assert.Equal(0.25f, Read(source, "MassFlowCutoff"));

                // The meter refuses writes to its identity registers with exception 02.
                StatusCode refused = Write(source, "DeviceTypeCode", 7);
                // The refused write's status carries the Modbus exception code itself, so it is
                // compared with the enum value cast to uint.
                Assert.Equal((uint)ModbusExceptionCodes.ILLEGAL_DATA_ADDRESS, refused.Code);
                // Reading the register back shows that the refused write left the value at 250;
                // the cast matches the boxed UInt16 value.
                Assert.Equal((ushort)250, Read(source, "DeviceTypeCode"));
            }
            finally
            {
                source.Disconnect();
            }
        }

        /// <summary>
        /// Two channels to the same meter share its connection; run side by side, each still gets
        /// the reply to its own request.
        /// </summary>
        [Fact]
        public void Tcp_TwoChannelsToOneMeterEachGetTheirOwnReplies()
        {
            using var standIn = ModbusStandIn.Tcp();
            NamedProperties properties = standIn.ConnectionProperties(Tcp);
            var channels = new[] { new ModbusTcpChannelMaster(properties), new ModbusTcpChannelMaster(properties) };
            // DeviceTypeCode (register 1000) reads 250, ManufacturerIDCode (register 1002) 31.
            short[] registers = { 1000, 1002 };
            // The complete response expected on each channel, compared byte for byte, so a reply
            // delivered to the wrong channel fails that channel's check.
            byte[][] replies = { new byte[] { 0x01, 0x03, 0x02, 0x00, 0xFA }, new byte[] { 0x01, 0x03, 0x02, 0x00, 0x1F } };
            // Each thread increments only its own slot, and the counts are read only after Join,
            // so no lock is needed.
            var answered = new int[2];
            try
            {
                foreach (ModbusTcpChannelMaster channel in channels)
                {
                    Assert.True(StatusCode.IsGood(channel.Connect(out DiagnosticInfo diagnosticInfo)));
                }
                Thread[] readers = Enumerable.Range(0, 2).Select(n => new Thread(() =>
                {
                    for (int i = 0; i < 20; i++)
                    {
                        var frame = new ModbusFrame { SlaveAddress = 1, FunctionCode = 0x03, Address = registers[n], Quantity = 1 };
                        ChannelResponse response = channels[n].ExecuteQuerySync(new ChannelQuery { Data = new ModbusReadRequestMessageBuilder().BuildMessage(frame) }, 0, IOPriority.Normal);
                        // A null Data is replaced by an empty array so SequenceEqual does not
                        // throw; the first bad reply stops that thread, leaving its count below
                        // 20.
                        if (response.StatusCode != StatusCode.GoodCode || !replies[n].SequenceEqual(response.Data ?? new byte[0]))
                        {
                            break;
                        }
                        answered[n]++;
                    }
                })).ToArray();
                foreach (Thread reader in readers)
                {
                    reader.Start();
                }
                foreach (Thread reader in readers)
                {
                    reader.Join();
                }

                // Both threads must get all 20 of their own replies; any mix-up or failure leaves
                // a count below 20.
                Assert.Equal(new[] { 20, 20 }, answered);
            }
            finally
            {
                foreach (ModbusTcpChannelMaster channel in channels)
                {
                    // Each channel is told to stop even when Connect or a reader failed.
                    channel.StopMaster = true;
                }
            }
        }

        [Theory]
        [InlineData("galravio.modbus.serial.rtu", "rtu")]
        [InlineData("galravio.modbus.serial.ascii", "ascii")]
        public void Serial_FinderIdentifiesTheMeterAndAWrittenRegisterReadsBack(string connectionType, string framer)
        {
            // The framer name selects RTU or ASCII framing on the far end, matching the connection
            // type under test.
            using var standIn = ModbusStandIn.Serial(framer);
            NamedProperties properties = standIn.ConnectionProperties(connectionType);

            DeviceIdentity meter = FindMeter(properties);

            Assert.Equal(250, meter.DeviceTypeCode);
            Assert.Equal("METER-01", meter.DeviceTag);
            Assert.Equal(31, meter.VendorCode);

            IModbusDataSource source = ModbusStandIn.OpenDataSource(properties, meter.Address);
            try
            {
                Assert.Equal(0.9982f, Read(source, "Density"));
                Assert.True(StatusCode.IsGood(Write(source, "MassFlowCutoff", 1.5f)));
                Assert.Equal(1.5f, Read(source, "MassFlowCutoff"));
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void SerialConnect_ToAPortThatDoesNotOpen_ReportsTheFailure()
        {
            // The port path is a temp-directory file that the test never creates, so opening it
            // must fail.
            var properties = new NamedProperties
            {
                ["CONNECTION_TYPE"] = "galravio.modbus.serial.rtu",
                ["PORT"] = Path.Combine(Path.GetTempPath(), "prolink-absent-port"),
                ["BAUDRATE"] = "9600",
                ["PARITY"] = "0",
                ["STOP_BITS"] = "1",
            };
            IChannel channel = new ModbusSerialRTUChannel(properties);
            try
            {
                // Connect has to return an error status; an exception would fail the test.
                Assert.True(StatusCode.IsError(channel.Connect(out DiagnosticInfo diagnosticInfo)));
            }
            finally
            {
                channel.Shutdown();
            }
        }

        /// <summary>
        /// The test answers on the meter end itself: a reply whose CRC is right is taken, one whose
        /// CRC is wrong is dropped and the request ends, after its retry, in a timeout.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void Rtu_ReplyIsTakenOnlyWithItsCrc(bool rightCrc)
        {
            // With null passed in, the replies come from the thread below, which reads and writes
            // standIn.MeterEnd.
            using var standIn = ModbusStandIn.Serial(null);
            // The exact bytes the channel must send for the frame built at 485; any difference
            // sets wrongRequest.
            byte[] request = { 0x01, 0x03, 0x03, 0xE8, 0x00, 0x01, 0x04, 0x7A };
            // Only the last byte depends on rightCrc, so the wrong-CRC reply differs from the good
            // one in a single CRC byte.
            byte[] reply = { 0x01, 0x03, 0x02, 0x00, 0xFA, 0x38, rightCrc ? (byte)0x07 : (byte)0x08 };
            // The 200 ms read timeout wakes the loop regularly, so it can check stop and end once
            // the test sets it.
            using var meter = new SerialPort(standIn.MeterEnd, 9600) { ReadTimeout = 200 };
            meter.Open();
            int requests = 0;
            bool wrongRequest = false;
            bool stop = false;
            var answering = new Thread(() =>
            {
                var received = new byte[request.Length];
                int count = 0;
                while (!Volatile.Read(ref stop))
                {
                    try
                    {
                        // Asks only for the bytes still missing, so a request that arrives over
                        // several reads is put back together before it is checked.
                        count += meter.Read(received, count, received.Length - count);
                    }
                    catch (TimeoutException)
                    {
                        // A timeout just means nothing has arrived yet; the loop goes on to check
                        // stop again.
                        continue;
                    }
                    if (count == received.Length)
                    {
                        // One full request has arrived: it is compared and counted, the reply is
                        // sent, and count is reset so a resent request is read from its first
                        // byte.
                        wrongRequest |= !received.SequenceEqual(request);
                        Interlocked.Increment(ref requests);
                        meter.Write(reply, 0, reply.Length);
                        count = 0;
                    }
                }
            });
            answering.Start();
            IChannel channel = null;
            try
            {
                channel = ChannelFactory.GetChannel(new OperationContext(), standIn.ConnectionProperties("galravio.modbus.serial.rtu"), out DiagnosticInfo diagnosticInfo);
                var frame = new ModbusFrame { SlaveAddress = 1, FunctionCode = 0x03, Address = 1000, Quantity = 1 };
                ChannelResponse response = channel.ExecuteQuerySync(new ChannelQuery { Data = new ModbusReadRequestMessageBuilder().BuildMessage(frame) }, 1, IOPriority.Normal);

                Assert.False(wrongRequest);
                if (rightCrc)
                {
                    Assert.Equal(StatusCode.GoodCode, response.StatusCode);
                    Assert.Equal(reply, response.Data);
                    Assert.Equal(1, requests);
                }
                else
                {
                    // The reply with the bad CRC is not accepted, so the request is sent a second
                    // time (requests is 2) and then ends as a timeout rather than as a good
                    // response.
                    Assert.Equal(StatusCode.BadTimeoutCode, response.StatusCode);
                    Assert.Equal(2, requests);
                }
            }
            finally
            {
                // The channel is released first, then the thread is stopped and joined, so nothing
                // is still reading the meter end when the port is disposed.
                channel?.ReleaseChannel(null);
                Volatile.Write(ref stop, true);
                answering.Join();
            }
        }
    }
}
