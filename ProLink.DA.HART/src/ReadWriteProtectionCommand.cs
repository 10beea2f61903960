/*
 * Reports write-protection state through a Modbus-over-HART mapping. It writes data type 1 and
 * starting address 237 together, and only if that write succeeds does it read ModbusCoilValue. The
 * coil value becomes a single HART_EnableWriteProtection result: 9 when it reads as true, 10
 * otherwise. All device calls use high I/O priority, and the requested item names are validated
 * but not used to build the output.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;
using GalravioDAHartDLLLib;
using System.Xml.Serialization;
using ProLink.DA;


namespace ProLink.DA.HART
{
    public class ReadWriteProtectionCommand : HartCommand
    {
        #region Constructors

        public ReadWriteProtectionCommand()
        {
        }

        public ReadWriteProtectionCommand(
            IDataSource dataSource, HartCommandDefinition tag,
            HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region HartCommand Implementation

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            ProLink.Core.Util.Guard.ArgumentNotNull(context, "context");
            ProLink.Core.Util.Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode _rootStatus = StatusCode.Good;
            values = new ItemValueResultCollection();

            ItemValueResult _readValue = new ItemValueResult();
            DiagnosticInfo _readDiag = new DiagnosticInfo();
            ItemResultCollection _wrResults = new ItemResultCollection();
            ItemValueCollection _writeLoc = new ItemValueCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            _rootStatus = _dataSource.Read(new OperationContext(IOPriority.High), new Item("ModbusOverHartDataType"), out _readValue, out _readDiag);

            // Both settings go into one Write, and the coil is read only after that write's status
            // is good.
            ItemValue _dataType = new ItemValue("ModbusOverHartDataType", 1);
            _writeLoc.Add(_dataType);

            _rootStatus = _dataSource.Read(new OperationContext(IOPriority.High), new Item("ModbusOverHartStartingAddress"), out _readValue, out _readDiag);

            ItemValue _address = new ItemValue("ModbusOverHartStartingAddress", 237);
            _writeLoc.Add(_address);

            // The diagnosticInfo returned to the caller comes from this write; diagnostics from
            // the reads stay in _readDiag.
            _rootStatus = _dataSource.Write(new OperationContext(IOPriority.High), _writeLoc, out _wrResults, out diagnosticInfo);

            // If the write fails, values stays empty and the write's status is returned.
            if (StatusCode.IsGood(_rootStatus))
            {

                _rootStatus = _dataSource.Read(new OperationContext(IOPriority.High), new Item("ModbusCoilValue"), out _readValue, out _readDiag);

                // A null coil value also leaves values empty, while the coil read's status is
                // still returned.
                if (_readValue.Value != null)
                {
                    ItemValueResult _result = new ItemValueResult(new ItemIdentifier("HART_EnableWriteProtection"));

                    // The text is compared in lower case, so True, TRUE, true and 1 give 9;
                    // anything else, such as false or 0, gives 10.
                    if (_readValue.Value.ToString().ToLower() == "true" || _readValue.Value.ToString().ToLower() == "1")
                    {
                        _result.Value = 9;
                    }
                    else
                    {
                        _result.Value = 10;
                    }

                    // The result carries the coil read's status code, which is also the value
                    // returned.
                    _result.StatusCode = _rootStatus.Code;
    
                    values.Add(_result);
                }
            }

            return _rootStatus;
        }

        #endregion
    }
}
