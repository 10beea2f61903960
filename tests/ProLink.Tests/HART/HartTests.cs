using System;
using System.ComponentModel;
using System.IO;
using System.Threading.Tasks;
using ProLink.Core;
using ProLink.DA.HART;
using ProLink.StringProvider;
using Xunit;

namespace ProLink.Tests.HART
{
    /// <summary>
    /// HART through the program's join: DeviceRegistry.xml's galravio.hart.serial.* channel types,
    /// ChannelFactory, the HART device finder and connector and the command definitions of
    /// ConfigFiles/HART, against the meter stand-in on a socat serial pair (polling address 2).
    /// </summary>
    public class HartTests
    {
        private const int PollingAddress = 2;

        /// <summary>
        /// Builds and connects a connector the caller owns. The steps run in a fixed order: set the
        /// string provider, create the connector from the properties, Initialize, hand on the
        /// worker and device count, then Connect. Each step asserts a good status, so a failed
        /// connection fails the test at once.
        /// </summary>
        private static IDataSourceConnector Connect(HartStandIn standIn)
        {
            // As the start sets it, with Settings.ini's language.
            var resourceProvider = new ResourceProvider();
            resourceProvider.SetCurrentUICulture("en-US");
            // A static field, so the provider set here stays in place for every test that runs
            // after this one.
            DeviceIdentity.stringProvider = resourceProvider;

            NamedProperties properties = standIn.ConnectionProperties(PollingAddress.ToString());
            // ConnectionProperties fills only ADDRESS_SET, and the connector also needs the single
            // ADDRESS to talk to.
            properties["ADDRESS"] = PollingAddress.ToString();
            // ChannelFactory chooses the connector type from these properties; by default
            // CONNECTION_TYPE is galravio.hart.serial.bel202.
            IDataSourceConnector connector = ChannelFactory.GetDeviceConnector(properties);
            Assert.True(StatusCode.IsGood(connector.Initialize(properties)));
            // As ProLink.Infrastructure's DeviceConnector hands them on.
            connector.ConnectionBackgroundWorker = new BackgroundWorker { WorkerReportsProgress = true };
            // One device is expected on the line; it is set before Connect, as the worker and the
            // count are handed on before connecting.
            connector.deviceCount = 1;
            Assert.True(StatusCode.IsGood(connector.Connect()));
            Assert.True(connector.IsConnected);
            return connector;
        }

        /// <summary>
        /// Asserts a good status and puts the item name and the status code as eight hex digits in
        /// the failure message, so callers get the result only from a successful read.
        /// </summary>
        private static ItemValueResult Read(IDataSource source, string name)
        {
            StatusCode status = source.Read(new OperationContext(), new Item(name), out ItemValueResult result, out DiagnosticInfo diagnosticInfo);
            Assert.True(StatusCode.IsGood(status), name + ": " + status.Code.ToString("X8"));
            return result;
        }

        /// <summary>
        /// Unlike Read, this returns the status without asserting it, so tests can check writes the
        /// meter refuses.
        /// </summary>
        private static StatusCode Write(IDataSource source, string name, object value)
        {
            return source.Write(new OperationContext(), new ItemValue(name, value), out ItemResult result, out DiagnosticInfo diagnosticInfo);
        }

        [Fact]
        public void Finder_FindsTheMeterAtItsPollingAddressAndReadsItsIdentity()
        {
            using var standIn = new HartStandIn(PollingAddress);
            NamedProperties properties = standIn.ConnectionProperties(PollingAddress.ToString());

            // The finder is initialized with the same properties, then Find scans the address set;
            // GetDeviceList is read only after Find returns.
            IDeviceFinder finder = ChannelFactory.GetDeviceFinder(properties);
            finder.Initialize(properties);
            finder.Find();

            // Assert.Single requires exactly one meter on the line, and IsType requires the HART
            // identity type, before its fields are checked.
            var meter = Assert.IsType<HartDeviceIdentity>(Assert.Single(finder.GetDeviceList()));
            Assert.Equal(PollingAddress, meter.Address);
            Assert.Equal(31, meter.VendorCode);                 // command 0
            Assert.Equal(54, meter.DeviceTypeCode);
            Assert.Equal(6, meter.SoftwareRevision);
            Assert.Equal(0x0A0B0C, meter.HartDeviceID);
            Assert.Equal("HartTransmitter", meter.DeviceModel); // DeviceRegistry's device information
            Assert.Equal("FT-101", meter.DeviceTag);            // command 13, packed ASCII
        }

        [Fact]
        public void Connector_ReadsTheProcessVariableAndItsUnit()
        {
            using var standIn = new HartStandIn(PollingAddress);
            IDataSource source = Connect(standIn).DataSource;
            try
            {
                // Command 1 with the meter's unique address: kg/s (73) and 1234.5 g/s.
                Assert.Equal((byte)73, Read(source, "MassFlowUnit").Value);
                // Compared exactly as a float, so any change in scaling or byte order shows here.
                Assert.Equal(1.2345f, Read(source, "MassFlowRate").Value);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void Write_UnitReadsBack_AndAUnitTheMeterRefusesIsTheCommandsError()
        {
            using var standIn = new HartStandIn(PollingAddress);
            IDataSource source = Connect(standIn).DataSource;
            try
            {
                // The write's own status is checked too, not only the value read back afterwards.
                Assert.True(StatusCode.IsGood(Write(source, "MassFlowUnit", 75)));   // command 44, kg/h
                Assert.Equal((byte)75, Read(source, "MassFlowUnit").Value);
                // The same rate in the new unit: 1.2345 kg/s × 3600 = 4444.2 kg/h. It is compared
                // to two decimals because the meter converts it in float.
                Assert.Equal(4444.2f, (float)Read(source, "MassFlowRate").Value, 2);

                // Response code 2 (invalid selection) is in command 44's Status table.
                StatusCode refused = Write(source, "MassFlowUnit", 99);
                // The refused write comes back as an error whose Message is the name from the
                // Status table. The read after it shows the unit stayed at 75.
                Assert.True(StatusCode.IsError(refused));
                Assert.Equal("HART_InvalidSelection", refused.Message);
                Assert.Equal((byte)75, Read(source, "MassFlowUnit").Value);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void AnswerWithABadCheckByte_IsAskedForAgain_AndWhenEveryAnswerIsBadTheReadFails()
        {
            using var standIn = new HartStandIn(PollingAddress);
            IDataSource source = Connect(standIn).DataSource;
            try
            {
                // A single corrupted answer is absorbed by a retry, so this read still has to
                // return the value.
                standIn.CorruptNextAnswers(1);
                Assert.Equal(1.2345f, Read(source, "MassFlowRate").Value);

                // All three tries answered with a bad check byte: no answer reaches the command.
                standIn.CorruptNextAnswers(3);
                StatusCode status = source.Read(new OperationContext(), new Item("MassFlowRate"), out ItemValueResult result, out DiagnosticInfo diagnosticInfo);
                // The exact code is pinned, and no value may be carried over from an earlier read.
                Assert.Equal(0x808A0000u, status.Code);
                Assert.Null(result.Value);

                // The three corrupted answers are now used up, so a normal read must succeed again
                // with no error left over from the failure.
                Assert.Equal(1.2345f, Read(source, "MassFlowRate").Value);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void LineThatGoesAway_FailsTheRead_InsteadOfWaitingForever()
        {
            IDataSource source;
            using (var standIn = new HartStandIn(PollingAddress))
            {
                source = Connect(standIn).DataSource;
                Assert.Equal(1.2345f, Read(source, "MassFlowRate").Value);
            }
            // The stand-in has ended with its serial pair: the modem is unplugged.
            Task<StatusCode> read = Task.Run(() => source.Read(new OperationContext(), new Item("MassFlowRate"), out ItemValueResult result, out DiagnosticInfo diagnosticInfo));
            Assert.True(read.Wait(TimeSpan.FromSeconds(20)), "the read never ended");
            Assert.False(StatusCode.IsGood(read.Result));
            source.Disconnect();
        }

        [Fact]
        public void TransmitterDateTimeRead_ThatTheMeterDoesNotAnswer_ReturnsTheFailure()
        {
            using var standIn = new HartStandIn(PollingAddress);
            var source = (HartDataSource)Connect(standIn).DataSource;
            try
            {
                // Command 90 (read real-time clock), which the stand-in does not implement: no date comes back.
                var tag = new HartCommandDefinition { Name = "C90_ReadRealTimeClock", Number = "90", FrameType = "Long" };
                tag.Reply.Add(new HartParameterTag { Name = "Day", Length = 1, DataType = "Byte" });
                tag.Reply.Add(new HartParameterTag { Name = "Month", Length = 1, DataType = "Byte" });
                tag.Reply.Add(new HartParameterTag { Name = "Year", Length = 1, DataType = "Byte" });
                tag.Reply.Add(new HartParameterTag { Name = "TransmitterTime", Length = 4, DataType = "UInt32" });
                var command = new TransmitterDateTimeReadCommand(source, tag, source._configuration, source.Channel);

                var items = new ItemCollection { new Item("TransmitterDate"), new Item("TransmitterTime") };
                StatusCode status = command.Read(new OperationContext(), items, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

                Assert.False(StatusCode.IsGood(status));
                // Neither the date item nor the time item may hold a value when the meter has not
                // answered.
                Assert.Null(values["TransmitterDate"].Value);
                Assert.Null(values["TransmitterTime"].Value);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void TwoReadsAtOnce_EachGetTheirOwnAnswer()
        {
            using var standIn = new HartStandIn(PollingAddress);
            IDataSource source = Connect(standIn).DataSource;
            try
            {
                // Command 1 and command 13 asked for from two threads at once.
                Task<object> rate = Task.Run(() => Read(source, "MassFlowRate").Value);
                Task<object> tag = Task.Run(() => Read(source, "Tag_Str8").Value);
                Assert.True(Task.WaitAll(new Task[] { rate, tag }, TimeSpan.FromSeconds(20)), "a read never ended");
                Assert.Equal(1.2345f, rate.Result);
                // Trimmed because the tag item is fixed width and may come back padded.
                Assert.Equal("FT-101", ((string)tag.Result).Trim());
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void MinimumLowFlowCutoffUnitRead_AnswersWithTheMetersReply()
        {
            using var standIn = new HartStandIn(PollingAddress);
            var source = (HartDataSource)Connect(standIn).DataSource;
            try
            {
                // A command whose reply starts with the unit code (command 1: kg/s, 73).
                var tag = new HartCommandDefinition { Name = "C1_ReadCutoffUnit", Number = "1", FrameType = "Long" };
                tag.Reply.Add(new HartParameterTag { Name = "MinimumLowFlowCutoffUnit", Length = 1, DataType = "Byte" });
                var command = new MinimumLowFlowCutoffUnitReadCommand(source, tag, source._configuration, source.Channel);

                StatusCode status = command.Read(new OperationContext(), new ItemCollection { new Item("MinimumLowFlowCutoffUnit") }, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

                Assert.True(StatusCode.IsGood(status));
                Assert.Equal((byte)73, values["MinimumLowFlowCutoffUnit"].Value);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void Hart7IndexedRead_OnAMeterInHart7Mode_AsksForTheIndexBelow()
        {
            using var standIn = new HartStandIn(PollingAddress, "--universal-revision 7");
            var source = (HartDataSource)Connect(standIn).DataSource;
            // A unique name per run, so tests running in parallel do not share the file.
            string path = Path.Combine(Path.GetTempPath(), "prolink-hart7-" + Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // A configuration in which HartUniversalMode is command 0's universal revision byte.
                File.WriteAllText(path, """
                    <configuration>
                      <configSections>
                        <section name="typeSection" type="ProLink.Core.Configuration.ConfigurationElementSection, ProLink.Core" />
                        <section name="commandSection" type="ProLink.Core.Configuration.ConfigurationElementSection, ProLink.Core" />
                      </configSections>
                      <typeSection>
                        <add typeof="type" name="command" type="ProLink.DA.HART.HartCommandDefinition, ProLink.DA.HART" />
                        <add typeof="type" name="reply" type="ProLink.DA.HART.HartReplyDefinition, ProLink.DA.HART" />
                        <add typeof="type" name="param" type="ProLink.DA.HART.HartParamDefinition, ProLink.DA.HART" />
                        <add typeof="type" name="SimpleRead" type="ProLink.DA.HART.SimpleReadHartCommand, ProLink.DA.HART" />
                      </typeSection>
                      <commandSection>
                        <add typeof="command" name="C0_ReadUniversalMode" number="0" frameType="Short" access="Read" value="SimpleRead">
                          <add typeof="reply" name="Reply">
                            <add typeof="param" name="Identity" length="4" dataType="Int32" />
                            <add typeof="param" name="HartUniversalMode" length="1" dataType="Byte" />
                          </add>
                        </add>
                      </commandSection>
                    </configuration>
                    """);
                // Replaces the source's configuration with the one just written. DataSource is set
                // and Initialize is called before any command uses it.
                source._configuration = new HartConfiguration(path) { DataSource = source };
                source._configuration.Initialize();

                // Index 2 of an indexed read (command 1 here, which the meter answers whatever the index).
                var tag = new HartCommandDefinition { Name = "C1_ReadIndexed", Number = "1", FrameType = "Long" };
                tag.Reply.Add(new HartParameterTag { Name = "IndexCodeToRead", Length = 1, DataType = "Byte" });
                // The indexed item asks for index 2 and is marked as a HART 7 index of the
                // IndexCodeToRead parameter.
                tag.ExtendedReply.Add(new HartParameterTag { Name = "IndexedUnit", Value = "2", IsHART7Index = true, Group = "IndexCodeToRead" });
                var command = new SetReadHartCommand(source, tag, source._configuration, source.Channel);

                command.Read(new OperationContext(), new ItemCollection { new Item("IndexedUnit") }, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

                // The request must carry exactly one parameter, with value 1: the asked index 2
                // minus one.
                Assert.Equal(1, Assert.Single(command.Request.Parameters).Value);
            }
            finally
            {
                source.Disconnect();
                // Deleted only after the source that loaded it is disconnected.
                File.Delete(path);
            }
        }

        [Fact]
        public void Reads_OfAnItemTheirCommandDoesNotReply_Fail()
        {
            using var standIn = new HartStandIn(PollingAddress);
            var source = (HartDataSource)Connect(standIn).DataSource;
            try
            {
                var tag = new HartCommandDefinition { Name = "C15_ReadRangeValues", Number = "15", FrameType = "Long" };
                // The reply defines only the upper range value, so the lower one asked for below
                // has nowhere to come from.
                tag.Reply.Add(new HartParameterTag { Name = "UpperRangeValue", Length = 4, DataType = "Float" });
                // Both command classes are held to the same rule: reading an item that is not in
                // their reply is an error.
                foreach (HartCommand command in new HartCommand[] { new SetReadHartLRVURVCommand(source, tag, source._configuration, source.Channel),
                    new SetReadHartCommand(source, tag, source._configuration, source.Channel) })
                {
                    StatusCode status = command.Read(new OperationContext(), new ItemCollection { new Item("LowerRangeValue") }, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo);

                    Assert.True(StatusCode.IsError(status), status.ToString());
                }
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void WritesOverModbus_OfAnItemWithoutARegisterDefinition_FailItsResult()
        {
            using var standIn = new HartStandIn(PollingAddress);
            var source = (HartDataSource)Connect(standIn).DataSource;
            try
            {
                // The configuration defines no data item of this name, so nothing gives its Modbus register.
                var tag = new HartCommandDefinition { Name = "WriteOverModbus", Number = "111", FrameType = "Long" };
                // The only request parameter is named after an item the configuration lacks.
                tag.Request.Add(new HartParameterTag { Name = "UndefinedRegisterValue", Length = 4, DataType = "Float" });
                foreach (HartCommand command in new HartCommand[] { new SimpleWriteValueOverModbus(source, tag, source._configuration, source.Channel),
                    new SimpleWriteIndexValueOverModbus(source, tag, source._configuration, source.Channel) })
                {
                    StatusCode status = command.Write(new OperationContext(), new ItemValueCollection { new ItemValue("UndefinedRegisterValue", 1.5f) },
                        out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo);

                    // Both the single per-item result and the overall status must be errors; a
                    // good overall status alone would not pass.
                    Assert.True(StatusCode.IsError(Assert.Single(results).StatusCode));
                    Assert.True(StatusCode.IsError(status));
                }
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void Int32ReplyParameter_KeepsItsSign()
        {
            // As HartCommand.Unpack hands each reply parameter its bytes (big-endian).
            var parameter = new HartParameter("Offset", 4, "Int32");
            // Big-endian FF FF FF FE is 0xFFFFFFFE. Read as a signed two's-complement Int32 it is
            // -2; read unsigned it would be 4294967294.
            parameter.Unpack(new byte[] { 0xFF, 0xFF, 0xFF, 0xFE });
            Assert.Equal(-2, parameter.Value);
        }
    }
}
