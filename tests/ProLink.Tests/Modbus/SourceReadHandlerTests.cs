/*
 * Tests the handlers that sit between item names and the Modbus data source. Each handler is built
 * on a data source opened at address 1 of a TCP ModbusStandIn meter and is called directly with
 * OperationContext and item collections, without going through a caller. The helpers write
 * registers with asserted success and read a single item back. Each test disconnects its source in
 * a `finally` block.
 */
using ProLink.Core;
using ProLink.DA.Modbus;
using Xunit;

namespace ProLink.Tests.Modbus
{
    /// <summary>
    /// The source read handlers derive their value from the meter's polling slots and mA input, read through the
    /// program's own data source on the Modbus meter stand-in (TCP on 127.0.0.1).
    /// </summary>
    public class SourceReadHandlerTests
    {
        private static void Write(IDataSource source, string name, int value)
        {
            StatusCode status = source.Write(new OperationContext(), new ItemValue(name, value), out ItemResult result, out DiagnosticInfo diagnosticInfo);
            Assert.True(StatusCode.IsGood(status), name + ": " + status);
        }

        /// <summary>
        /// The Read status is ignored; Assert.Single fails unless exactly one value comes back, and
        /// that value is returned.
        /// </summary>
        private static object ReadThrough(ReadHandler handler, string name)
        {
            handler.Read(new OperationContext(), new ItemCollection { new Item(name) }, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnostics);
            return Assert.Single(values).Value;
        }

        [Fact]
        public void TemperatureAndCalorificValueSources_FollowTheSlotCodeAndTheMilliampInput()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties("galravio.modbus.serial.tcp"), 1);
            try
            {
                var temperature = new TemperatureSourceGen5ReadHandler(source);
                var calorific = new CalorificValueSourceReadHandler(source);

                // External temperature off: 2.
                Assert.Equal((sbyte)2, ReadThrough(temperature, "TemparatureSource_Gen5"));

                // Slot 1 polls the external temperature (55): 1; a slot that does not poll does not count.
                Write(source, "EnableUseExternalTempForCalcs", 1);
                Write(source, "PolledVariableCode1", 55);
                // The slot's variable code is 55, but PollingControlCode1 is not set yet, so the
                // slot does not count: the result is 0, with external temperature on and no source
                // found.
                Assert.Equal((sbyte)0, ReadThrough(temperature, "TemparatureSource_Gen5"));
                Write(source, "PollingControlCode1", 1);
                Assert.Equal((sbyte)1, ReadThrough(temperature, "TemparatureSource_Gen5"));

                // No slot, the mA input on 55: 3. The calorific value there (157): 3, in slot 1: 1, neither: 0.
                Write(source, "PolledVariableCode1", 0);
                Write(source, "MilliampInputSource", 55);
                Assert.Equal((sbyte)3, ReadThrough(temperature, "TemparatureSource_Gen5"));
                // The temperature handler returns sbyte and the calorific handler returns int, so
                // each expected value uses the matching type for the boxed comparison. With the mA
                // input on 55 rather than 157, the calorific value has no source, so the result is
                // 0.
                Assert.Equal(0, ReadThrough(calorific, "CalorificValueSource"));
                Write(source, "MilliampInputSource", 157);
                Assert.Equal(3, ReadThrough(calorific, "CalorificValueSource"));
                Write(source, "PolledVariableCode1", 157);
                // PollingControlCode1 is still 1 from the earlier write, and now both slot 1 and
                // the mA input carry 157. The result is 1, so the polling slot wins over the mA
                // input.
                Assert.Equal(1, ReadThrough(calorific, "CalorificValueSource"));
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void Gen5Alarms_EachFollowsItsOwnAlertCondition()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties("galravio.modbus.serial.tcp"), 1);
            try
            {
                // OutputOptionBoard reads 2, MilliampInputSource 0.
                new Gen5AlarmItemReadHandler(source).Read(new OperationContext(), new ItemCollection { new Item("OutputBoardAlarm"), new Item("MilliampInputAlarm") },
                    out ItemValueResultCollection values, out DiagnosticInfoCollection diagnostics);

                // Expected values are boxed bools, compared with the handler's values by Equals.
                Assert.Equal(true, values[0].Value);
                Assert.Equal(false, values[1].Value);
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void IPAddressWrites_OfTextThatIsNoAddress_FailWithTheirResult()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties("galravio.modbus.serial.tcp"), 1);
            try
            {
                foreach (IWriteHandler handler in new IWriteHandler[] { new IPAddressOctetWriteHandler(source), new PrinterIPAddressWriteHandler(source) })
                {
                    // The last octet, 256, is outside 0 to 255, so the text is not an IPv4
                    // address. Both handlers must return an error and set the item result to
                    // BadCode.
                    StatusCode status = handler.Write(new OperationContext(), new ItemValue("IPAddress", "192.168.1.256"), out ItemResult result, out DiagnosticInfo diagnosticInfo);

                    Assert.True(StatusCode.IsError(status));
                    Assert.Equal(StatusCode.BadCode, (uint)result.StatusCode);
                }
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void DefaultGateWayWrites_OfTextThatIsNoAddress_FailTheirResult()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties("galravio.modbus.serial.tcp"), 1);
            try
            {
                foreach (IWriteHandler handler in new IWriteHandler[] { new DefaultGateWayOctetWriteHandler(source), new DefaultGateWayOctetWriteHandlerPortB(source) })
                {
                    // The handlers rethrow; the data source that calls them returns Bad with this result.
                    ItemResult result = null;
                    // result is assigned through the out parameter before the exception is thrown,
                    // so the captured variable holds the handler's result when checked after
                    // Assert.Throws.
                    Assert.Throws<System.FormatException>(() => handler.Write(new OperationContext(), new ItemValue("DefaultGateWay", "192.168.1.256"), out result, out DiagnosticInfo diagnosticInfo));

                    Assert.Equal(StatusCode.BadCode, (uint)result.StatusCode);
                }
            }
            finally
            {
                source.Disconnect();
            }
        }

        [Fact]
        public void RFT9739AddressWrite_OfAnAddressOutOfRange_FailsAndKeepsTheAddress()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties("galravio.modbus.serial.tcp"), 1);
            // A GUID in the file name gives each run its own file, and the finally block deletes
            // it.
            string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "prolink-rft9739-" + System.Guid.NewGuid().ToString("N") + ".xml");
            try
            {
                // The register map gets the meter's Modbus address register.
                System.IO.File.WriteAllText(path, """
                    <configuration>
                      <dataItemSection>
                        <add typeof="modbusItem" name="ModbusSlaveAddress" location="HoldingRegister" address="313" length="2" dataType="UInt16" />
                      </dataItemSection>
                    </configuration>
                    """);
                ((ModbusDeviceConfiguration)source.ModbusConfiguration).Load(path);

                // 70000 is above the UInt16 maximum of 65535 for the register declared in the map.
                StatusCode status = new RFT9739ModbusAddressWriteHandler(source).Write(new OperationContext(), new ItemValue("ModbusSlaveAddress", "70000"), out ItemResult result, out DiagnosticInfo diagnosticInfo);

                Assert.True(StatusCode.IsError(status));
                Assert.Equal(StatusCode.BadCode, (uint)result.StatusCode);
                // The data source keeps the address it was opened with, so a rejected write does
                // not change which slave it talks to.
                Assert.Equal(1, source.Address);
            }
            finally
            {
                source.Disconnect();
                System.IO.File.Delete(path);
            }
        }

        [Fact]
        public void ApplicationManualValue_ReadsBackTheWrittenValueWithAGoodStatus()
        {
            using var standIn = ModbusStandIn.Tcp();
            IModbusDataSource source = ModbusStandIn.OpenDataSource(standIn.ConnectionProperties("galravio.modbus.serial.tcp"), 1);
            try
            {
                // The written value is text and its result is not checked; the assertions below
                // rely on the read.
                new ApplicationManualValueWriteHandler(source).Write(new OperationContext(), new ItemValue("MassFlowCutoff", "0.5"), out ItemResult written, out DiagnosticInfo writeInfo);

                new ApplicationManualValueReadHandler(source).Read(new OperationContext(), new Item("MassFlowCutoff"), out ItemValueResult result, out DiagnosticInfo diagnosticInfo);

                // The value is compared as the string "0.5", not as a float, so the read must
                // return the text form.
                Assert.Equal("0.5", result.Value);
                Assert.True(StatusCode.IsGood(result.StatusCode), result.StatusCode.ToString());
            }
            finally
            {
                source.Disconnect();
            }
        }
    }
}
