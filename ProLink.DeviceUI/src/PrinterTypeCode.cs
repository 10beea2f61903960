namespace ProLink.DeviceUI
{
    /// <summary>
    /// Values of the item PrinterTypeCode. 3 is the printer whose characters per second and buffer size are set
    /// (HartPrinterMediator enables the same two fields for code 3 only). The USB printer's code is not in the code
    /// base: it holds a number no device reports until the table joins, so its branch is not taken.
    /// </summary>
    public enum PrinterTypeCode
    {
        GALRAVIOPrinter = 3,
        USBPrinter = 104006
    }
}
