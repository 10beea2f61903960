using System;
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// A failure that carries the status the caller reports and its diagnostic: a missing handler
    /// or converter, or a slave's exception code on a write.
    /// </summary>
    public class ConfigurationException : Exception
    {
        public ConfigurationException(uint statusCode)
            : this(statusCode, string.Format("Status 0x{0:X8}", statusCode))
        {
        }

        public ConfigurationException(uint statusCode, string message)
            : base(message)
        {
            StatusCode = new StatusCode(statusCode);
            DiagnosticInfo = new DiagnosticInfo(StatusCode, ProLinkNamespace.Modbus, (int)statusCode, message);
        }

        public StatusCode StatusCode { get; private set; }

        public DiagnosticInfo DiagnosticInfo { get; private set; }
    }

    /// <summary>
    /// A slave answered with an exception response; ExceptionCode is one of ModbusExceptionCodes.
    /// </summary>
    public class ModbusException : Exception
    {
        public ModbusException(byte exceptionCode)
            : base(string.Format("Modbus exception code {0}", exceptionCode))
        {
            ExceptionCode = exceptionCode;
        }

        public byte ExceptionCode { get; private set; }
    }
}
