/*
 * Acts as the device behind the OPC UA server in tests: its items come from a written
 * configuration file and its values from Values. The constructor writes ConfigurationXml to a file
 * named after the device id in the given folder and loads it with NDDADeviceConfiguration, so the
 * server sees the five items listed there with their types and access. Only the array-based Read
 * and Write work; both act on Values. Read also records the item names of each call in Batches, so
 * a test can see how the server split its reads.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ProLink.Core;

namespace ProLink.Tests.OpcUa
{
    /// <summary>
    /// A device behind the OPC UA server: its items come from a device configuration loaded with the program's loader,
    /// its values from a dictionary; it records the item names of each batch it is asked for.
    /// </summary>
    internal class TestDeviceDataSource : DataSource, IDataSource
    {
        /// <summary>
        /// Five items. MassFlow and Tag have preset values. Density is ReadWrite here but has no
        /// entry in Values, so Write refuses it until a test adds one. AlarmCode and Totalizer are
        /// read-only and have no value.
        /// </summary>
        public const string ConfigurationXml =
            "<configuration><configSections>" +
            "<section name='typeSection' type='ProLink.Core.Configuration.ConfigurationElementSection, ProLink.Core'/>" +
            "<section name='dataItemSection' type='ProLink.Core.Configuration.ConfigurationElementSection, ProLink.Core'/>" +
            "</configSections>" +
            "<typeSection><add typeof='type' name='dataItem' type='ProLink.Core.DataItemDefinition, ProLink.Core'/></typeSection>" +
            "<dataItemSection>" +
            "<add typeof='dataItem' name='MassFlow' dataType='Float' access='Read'/>" +
            "<add typeof='dataItem' name='Tag' dataType='String' access='ReadWrite'/>" +
            "<add typeof='dataItem' name='Density' dataType='Float' access='ReadWrite'/>" +
            "<add typeof='dataItem' name='AlarmCode' dataType='UInt16' access='Read'/>" +
            "<add typeof='dataItem' name='Totalizer' dataType='UInt32' access='Read'/>" +
            "</dataItemSection></configuration>";

        public TestDeviceDataSource(string deviceId, string folder)
        {
            string path = Path.Combine(folder, deviceId + ".xml");
            // Overwrites any file with that name; the folder must already exist.
            File.WriteAllText(path, ConfigurationXml);
            var configuration = new NDDADeviceConfiguration();
            configuration.Load(path);
            DeviceConfiguration = configuration;
            // The vendor and type codes are fixed, so test devices differ only by their id.
            Identity = new DeviceIdentity { DeviceID = deviceId, VendorCode = 0x2A, DeviceTypeCode = 0x29 };
        }

        /// <summary>
        /// MassFlow holds a float and Tag a string, the types the configuration gives them.
        /// </summary>
        public Dictionary<string, object> Values { get; } = new Dictionary<string, object> { { "MassFlow", 12.5f }, { "Tag", "FT-101" } };
        public List<string[]> Batches { get; } = new List<string[]>();
        public bool Disconnected { get; private set; }

        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos)
        {
            var names = new List<string>();
            for (int ii = 0; ii < itemsToRead.Count; ii++)
            {
                names.Add(itemsToRead[ii].Name);
                // An item missing from Values leaves its slot in values untouched, and the call
                // still returns Good.
                if (Values.ContainsKey(itemsToRead[ii].Name))
                {
                    values[ii] = new ItemValueResult(itemsToRead[ii].Name) { Value = Values[itemsToRead[ii].Name] };
                }
            }
            // One entry per call, in call order, listing every name that was asked for, including
            // names that had no value.
            Batches.Add(names.ToArray());
            return StatusCode.Good;
        }

        /// <summary>Items the dictionary does not hold are read-only in the device (BadNotWritable).</summary>
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos)
        {
            for (int ii = 0; ii < itemsToWrite.Count; ii++)
            {
                // A known item takes whatever value arrives, with no type check; an unknown item
                // leaves Values unchanged and gets the status code shown below.
                bool known = Values.ContainsKey(itemsToWrite[ii].Name);
                if (known) Values[itemsToWrite[ii].Name] = itemsToWrite[ii].Value;
                results[ii] = new ItemResult(new ItemIdentifier(itemsToWrite[ii].Name), known ? 0u : 0x803B0000u);
            }
            // The call always returns Good; the outcome for each item is only in results.
            return StatusCode.Good;
        }

        public void Disconnect() { Disconnected = true; }

        /// <summary>
        /// The other overloads throw, so a test fails at once if the server uses any path other
        /// than the array-based one.
        /// </summary>
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo) { throw new NotSupportedException(); }
        public StatusCode Read(OperationContext context, ItemCollection itemsToRead, ItemValueResult[] values, DiagnosticInfo[] diagnosticInfos, int address) { throw new NotSupportedException(); }
        public StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo) { throw new NotSupportedException(); }
        public StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, ItemResult[] results, DiagnosticInfo[] diagnosticInfos, int address) { throw new NotSupportedException(); }
        public StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo) { throw new NotSupportedException(); }
        public ItemValueResultCollection ReadonLoadValueResultCollection { get; set; }
        public FloatingPointByteorderSettings FloatingPointByteorderSettings { get; set; }
        public DoubleFloatingPointByteorderSettings DoubleFloatingPointByteorderSettings { get; set; }
    }
}
