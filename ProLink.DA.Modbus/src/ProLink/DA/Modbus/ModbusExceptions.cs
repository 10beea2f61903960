/*
 * Lists Modbus exception codes 1 to 4 as static readonly bytes, which, unlike const, cannot serve
 * as switch case labels.
 */
namespace ProLink.DA.Modbus
{
    public static class ModbusExceptions
    {
        public static readonly byte FunctionCodeNotSupported = 0x1; //1
        public static readonly byte QuantityOfInputOutsideRange = 0x2; //2
        public static readonly byte StartAddressOrQualityInputNotOK = 0x3; //3
        public static readonly byte ReadDiscreateInputNotOK = 0x4; //4
    }
}
