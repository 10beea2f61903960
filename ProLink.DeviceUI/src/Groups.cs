namespace ProLink.DeviceUI
{
    /// <summary>
    /// Names of the device data items the meter verification start page reads and writes (by nameof); each
    /// value is the item's name.
    /// </summary>
    public static class Groups
    {
        public const string AlgorithmState = "AlgorithmState";
        public const string EnableFCFVerification = "EnableFCFVerification";
        public const string FactoryFlowSignalOffsetAtZeroFlow = "FactoryFlowSignalOffsetAtZeroFlow";
        public const string FieldbusTag = "FieldbusTag";
        public const string FinalAssemblyNumber = "FinalAssemblyNumber";
        public const string FingerPrintVarAverage = "FingerPrintVarAverage";
        public const string FlowCalFactor_Str10 = "FlowCalFactor_Str10";
        public const string LastMVRunIndexNumber = "LastMVRunIndexNumber";
        public const string OutputStateDuringFCFV = "OutputStateDuringFCFV";
        public const string SMVLPOMeterFactor = "SMVLPOMeterFactor";
        public const string SMVRPOMeterFactor = "SMVRPOMeterFactor";
        public const string SensorType_Str16 = "SensorType_Str16";
        public const string StateAtAbort = "StateAtAbort";
    }
}
