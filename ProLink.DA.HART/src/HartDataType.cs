namespace ProLink.DA.HART
{
    /// <summary>
    /// Data type names used by parameter definitions; only the constants are used, so the class is
    /// never instantiated.
    /// </summary>
    public abstract class HartDataType
    {
        public const string Bool = "Bool";
        public const string Byte = "Byte";
        public const string Int16 = "Int16";
        public const string UInt16 = "UInt16";
        public const string Int24 = "Int24";
        public const string Int32 = "Int32";
        public const string UInt32 = "UInt32";
        public const string Float = "Float";
        public const string Packed = "Packed";
        public const string String = "String";

        /// <summary>
        /// Codes of the ModbusOverHartDataType item, as the commands' GetDataTypeValue gives them.
        /// </summary>
        public const int K_BOOL = 1;
        public const int K_UINT16 = 2;
        public const int K_UINT32 = 3;
        public const int K_FLOAT = 4;
    }

    /// <summary>
    /// The name HartParameter reads the data type names under.
    /// </summary>
    public abstract class HartBaseDataTypes : HartDataType
    {
    }
}
