using System;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// A serial port driven through its device state block (ModbusSerialPort): settings are
    /// changed between BeginCommStateUpdate and CompleteCommStateUpdate.
    /// </summary>
    public interface ISerialPort
    {
        string FileName { get; }
        bool BeginCommStateUpdate();
        bool CompleteCommStateUpdate();
        uint BaudRate { get; set; }
        bool ParityCheck { get; set; }
        byte DtrControl { get; set; }
        bool Null { get; set; }
        byte RtsControl { get; set; }
        byte ByteSize { get; set; }
        byte Parity { get; set; }
        byte StopBits { get; set; }
        void SetReadIntervalTimeout(UInt32 ReadIntervalTimeout);
        void Close();
        int Read(byte[] buffer, int index, int count);
        int ReadBufferQueueLength();
        void Write(byte[] buffer, int offset, int count);
    }
}
