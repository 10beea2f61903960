namespace ProLink.DeviceUI
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// One read of completed discrete data capture (DDC) triggers from the device (ReadCompletedView):
    /// a named session holding one trigger set per trigger read.
    /// </summary>
    public class DDCSession
    {
        public string Name { get; set; }

        /// <summary>
        /// One entry per trigger read, in reading order; null where the trigger could not be selected.
        /// </summary>
        public List<DDCTriggerSet> DDCTriggerSets { get; } = new List<DDCTriggerSet>();
    }

    /// <summary>
    /// The data of one trigger: its device index, the units of its process variables and its samples.
    /// </summary>
    public class DDCTriggerSet
    {
        /// <summary>
        /// The device's trigger index (3..7).
        /// </summary>
        public int TriggerNumber { get; set; }

        public List<DDCCustomerUnit> DDCCustomerUnits { get; } = new List<DDCCustomerUnit>();

        public List<DDCCapturedUnit> DDCCapturedUnits { get; } = new List<DDCCapturedUnit>();

        public List<DDCLogData> DDCLogDatas { get; } = new List<DDCLogData>();
    }

    /// <summary>
    /// The unit a process variable is shown in: a fixed unit's label, or the device's unit code.
    /// </summary>
    public class DDCCustomerUnit
    {
        public string ItemName { get; set; }

        public string FixedUnit { get; set; }

        public int Value { get; set; }
    }

    /// <summary>
    /// The unit a process variable was captured in (the label of its PVFixedUnitEnumeration entry).
    /// </summary>
    public class DDCCapturedUnit
    {
        public string ItemName { get; set; }

        public string Value { get; set; }
    }

    /// <summary>
    /// One sample of a trigger: its time, the process variable values and the four status words.
    /// </summary>
    public class DDCLogData
    {
        public DateTime DateTime { get; set; }

        public List<DDCProcVariableData> DDCProcVariableDatas { get; } = new List<DDCProcVariableData>();

        public string StatusBit1 { get; set; }

        public string StatusBit2 { get; set; }

        public string StatusBit3 { get; set; }

        public string StatusBit4 { get; set; }

        public string StatusText { get; set; }
    }

    /// <summary>
    /// A process variable's value in one sample.
    /// </summary>
    public class DDCProcVariableData
    {
        public string ItemName { get; set; }

        public string ItemValue { get; set; }
    }
}
