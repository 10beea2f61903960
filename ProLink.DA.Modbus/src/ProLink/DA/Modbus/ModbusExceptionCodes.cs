namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Exception codes a slave returns in an error response. 0x07 and 0x09 have no constant here,
    /// so a lookup on those finds no name.
    /// </summary>
    public static class ModbusExceptionCodes
    {
        /// <summary>
        /// Function Code received in the query is not recognized or allowed by slave
        /// </summary>
        public const int ILLEGAL_FUNCTION = 0x01;
        /// <summary>
        /// Data Address of some or all the required entities are not allowed or do not exist in slave
        /// </summary>
        public const int ILLEGAL_DATA_ADDRESS = 0x02;
        /// <summary>
        /// Value is not accepted by slave
        /// </summary>
        public const int ILLEGAL_DATA_VALUE = 0x03;
        /// <summary>
        /// Unrecoverable error occurred while slave was attempting to perform requested action
        /// </summary>
        public const int SLAVE_DEVICE_FAILURE = 0x04;
        /// <summary>
        /// Slave has accepted request and is processing it, but a long duration of time is required.
        /// This response is returned to prevent a timeout error from occurring in the master.
        /// Master can next issue a Poll Program Complete message to determine if processing is completed.
        /// </summary>
        public const int ACKNOWLEDGE = 0x05;
        /// <summary>
        /// Slave is engaged in processing a long–duration program command; master should retransmit message later when slave is free.
        /// </summary>
        public const int SLAVE_DEVICE_BUSY = 0x06;
        /// <summary>
        /// Slave attempted to read record file, but detected a parity error in the memory.
        /// </summary>
        public const int MEMORY_PARITY_ERROR = 0x08;
        /// <summary>
        /// Gateway is mis-configured or overloaded
        /// </summary>
        public const int GATEWAY_PATH_UNAVAILABLE = 0x0A;
        /// <summary>
        /// No response was able to be obtained from the target device.
        /// Often means the device is not present.
        /// </summary>
        public const int GATEWAY_TARGET_DEVICE_FAILED_TO_RESPOND = 0x0B;
    }
}
