/*
 * Models one HART frame and converts it to and from bytes. Pack writes 0xFF preamble bytes, the
 * delimiter, and a one- or five-byte address built by PackAddress. The address comes either from
 * the polling address or from manufacturer, device type and device ID. Pack then adds the command,
 * byte count, data and an XOR check byte. Unpack runs a state machine over a buffer that starts at
 * the delimiter and fills the same fields, taking the two status bytes from the front of the data.
 * Whether the address is long is decided by the delimiter throughout.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{

    public class HartFrame
    {
        public static readonly byte MAX_DATA_SIZE = 255;
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        HartMasterType _masterType;
        private HartFrameType _FrameType;
        private HartDelimiter _Delimiter;
        protected byte[] _Data;
        private Int64 _Address;
        private byte _deviceTypeCode;
        private byte _pollingAddress;
        private Int64 _deviceID;
        private byte _Command;
        private byte _CommandDataLength;
        private byte _Status1;
        private byte _Status2;
        private byte _DataSize;
        private byte _CheckSum;
        private bool _CheckSumError;
        private byte _Index;
        private bool _Status;
        /// <summary>
        /// Sets how many 0xFF bytes Pack writes before the delimiter. Clear sets it to 0, after
        /// which Pack writes none.
        /// </summary>
        private byte _PreampleCount = 5;
        /// <summary>
        /// The default manufacturer ID that PackAddress puts into the top byte of a long address.
        /// </summary>
        private byte _manufactureID = 31;

        public HartFrame()
        {
        }

        public HartFrame(HartFrameType frameType)
        {
            Guard.ArgumentNotNull(frameType, "frameType");
            _FrameType = frameType;
        }

        public bool CheckSumError
        {
            get
            {
                return _CheckSumError;
            }
            set
            {
                _CheckSumError = value;
            }
        }
        public byte PollingAddress
        {
            get
            {
                return _pollingAddress;
            }

            set
            {
                _pollingAddress = value;
            }

        }

        public byte ManufactureID
        {
            get
            {

                return _manufactureID;
            }

            set
            {
                _manufactureID = value;
            }

        }

        public byte DeviceTypeCode
        {
            get
            {
                return _deviceTypeCode;
            }

            set
            {
                _deviceTypeCode = value;
            }

        }

        public Int64 DeviceID
        {
            get
            {
                return _deviceID;
            }

            set
            {
                _deviceID = value;
            }

        }

        public HartFrameType FrameType
        {
            get
            {
                return _FrameType;
            }
            set
            {
                _FrameType = value;
            }
        }

        public byte PreampleCount
        {
            get
            {
                return _PreampleCount;
            }

            set
            {
                _PreampleCount = value;
            }

        }

        public HartDelimiter Delimiter
        {
            get
            {
                return _Delimiter;
            }
            set
            {
                _Delimiter = value;
            }
        }

        public Int64 Address
        {
            get
            {
                return _Address;
            }
            set
            {
                _Address = value;
            }
        }

        public byte Command
        {
            get
            {
                return _Command;
            }
            set
            {
                _Command = value;
            }
        }



        public byte CommandDataLength
        {
            get
            {
                return _CommandDataLength;
            }
            set
            {
                _CommandDataLength = value;
            }
        }

        public HartMasterType MasterType
        {
            get
            {
                return _masterType;
            }
            set
            {
                _masterType = value;
            }
        }

        /// <summary>
        /// Tests the top bit of the first address byte: 0x80 in a one-byte address, or bit 39 of
        /// the five-byte value. A short address of 0x85 gives true; 0x05 gives false.
        /// </summary>
        public bool IsResponseToPrimaryMaster
        {
            get
            {
                if (!IsLongAddress)
                {
                    return ((this._Address & 0x80) == 0x80);
                }
                else
                {
                    return ((this._Address & 0x8000000000L) == 0x8000000000L);
                }
            }
        }

        /// <summary>
        /// Tests the bit just below the master bit in the first address byte: 0x40 for a short
        /// address, 0x4000000000 for a long one.
        /// </summary>
        public bool IsSlaveInBurstMode
        {
            get
            {
                if (!IsLongAddress)
                {
                    return ((this._Address & 0x40) == 0x40);
                }
                else
                {
                    return ((this._Address & 0x4000000000L) == 0x4000000000L);
                }
            }
        }

        /// <summary>
        /// Pack sizes the address field from this property, but PackAddress picks its layout from
        /// FrameType. If the two disagree, the packed address is cut to its low byte or padded with
        /// zeros.
        /// </summary>
        public bool IsLongAddress
        {
            get
            {
                if (_Delimiter == HartDelimiter.BurstFrameLong ||
                    _Delimiter == HartDelimiter.MasterToSlaveLong ||
                    _Delimiter == HartDelimiter.SlaveToMasterLong)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool HasStatus
        {
            get { return _Status; }
            set
            {
                _Status = value;
            }
        }

        /// <summary>
        /// Status1 is nonzero only when Unpack found a nonzero first data byte. A frame with fewer
        /// than two data bytes keeps its earlier Status1.
        /// </summary>
        public bool IsErrorFrame
        {
            get
            {
                return (_Status1 != 0);
            }
        }

        /// <summary>
        /// Resets the packing and parsing fields, including the preamble count and the append
        /// index. FrameType, MasterType, polling address and device identity are kept. Unpack ORs
        /// into the existing Address, so clear a reused frame first.
        /// </summary>
        public void Clear()
        {
            _PreampleCount = 0;
            _Delimiter = 0;
            _Address = 0;
            _Command = 0;
            _CommandDataLength = 0;

            _DataSize = 0;
            _Status1 = 0;
            _Status2 = 0;
            _Data = null;
            _CheckSum = 0;
            _Index = 0;
        }


        public byte DataSize
        {
            get
            {
                return _DataSize;
            }
            set
            {
                _DataSize = value;
            }
        }

        public byte Status1
        {
            get
            {
                return _Status1;
            }
            set
            {
                _Status1 = value;
            }
        }

        public byte Status2
        {
            get
            {
                return _Status2;
            }
            set
            {
                _Status2 = value;
            }
        }


        /// <summary>
        /// Does not reset the append index, so AppendBytes continues from wherever the last fill
        /// stopped unless Clear ran first.
        /// </summary>
        public void AllocDataBuffer()
        {
            _Data = new byte[_DataSize];
        }

        public void AppendBytes(byte[] data)
        {
            // The length is cast to byte, so a 300-byte array appends only 44 bytes.
            AppendBytes(data, 0, (byte)data.Length);
        }

        public void AppendBytes(byte[] data, byte size)
        {
            AppendBytes(data, 0, size);
        }

        /// <summary>
        /// Copies size bytes from data at offset into Data at the running index, then advances the
        /// index. Array.Copy throws if Data is null or too short. The byte-typed index wraps after
        /// 255.
        /// </summary>
        public void AppendBytes(byte[] data, int offset, byte size)
        {
            Array.Copy(data, offset, _Data, _Index, size);
            _Index += size;
        }

        public byte[] Data
        {
            get
            {
                return _Data;
            }
            set
            {
                _Data = value;
            }
        }

        public byte CheckSum
        {
            get
            {
                return _CheckSum;
            }
            set
            {
                _CheckSum = value;
            }
        }

        /// <summary>
        /// Copies the framing fields and makes a separate copy of Data. MasterType, polling
        /// address, manufacturer, device type, device ID, HasStatus and the times are not copied,
        /// so the clone gets their defaults, such as manufacturer 31.
        /// </summary>
        public object Clone()
        {
            HartFrame newFrame = new HartFrame();

            newFrame._Address = _Address;
            newFrame._CheckSum = CheckSum;
            newFrame._Command = _Command;
            newFrame._CommandDataLength = _CommandDataLength;
            if (_Data != null)
            {
                newFrame._Data = (byte[])_Data.Clone();
            }
            newFrame._DataSize = _DataSize;
            newFrame._Delimiter = _Delimiter;
            newFrame._FrameType = _FrameType;
            newFrame._Index = _Index;
            newFrame._PreampleCount = _PreampleCount;
            newFrame.Status1 = Status1;
            newFrame.Status2 = Status2;
            newFrame.CheckSumError = CheckSumError;
            return newFrame;
        }

        /// <summary>
        /// Rebuilds _Address from the identity fields, taking the master bit from MasterType rather
        /// than from Pack's argument. In the long layout, the top byte is 0x80 for a primary master
        /// plus the manufacturer ID, followed by the device type and a 24-bit device ID. For
        /// example, primary master, manufacturer 31, type 0x05 and ID 0x123456 give 0x9F05123456.
        /// An ID wider than 24 bits overlaps the device type byte.
        /// </summary>
        private void PackAddress()
        {
            _Address = 0;
            if (_FrameType == HartFrameType.Long)
            {
                if (_masterType == HartMasterType.PrimaryMaster)
                {
                    _Address = 0x80;
                }

                _Address = _Address + _manufactureID;
                _Address = _Address << 8;
                _Address = _Address | _deviceTypeCode;
                _Address = _Address << 24;
                _Address = _Address | _deviceID;


                // For command 11 the long address is all zeros. Pack then writes only the master
                // bit into its first byte.
                if (_Command == 11)
                {
                    _Address = 0;
                }
                
            }
            else
            {
                if (_masterType == HartMasterType.PrimaryMaster)
                {
                    _Address = 0x80;
                }

                // The short layout is the master bit plus the polling address: a primary master
                // with polling address 2 gives 0x82. A polling address above 0x7F carries past one
                // byte, and Pack writes only the low byte.
                _Address = _Address + _pollingAddress;

                
            }
        }

        /// <summary>
        /// The None and Preample states consume no bytes, so the buffer must begin at the
        /// delimiter; a leading 0xFF would be read as one. Each pass of the loop handles one state,
        /// and the loop stops at Ready or at the end of the buffer. A buffer that ends between
        /// fields leaves the later fields, including CheckSumError, unchanged.
        /// </summary>
        public void Unpack(byte[] commandBuffer)
        {
            Guard.CollectionNotNullOrEmpty(commandBuffer, "commandBuffer");
            int i = 0;
            HartFrameState _frameState = HartFrameState.None;

            while (i < commandBuffer.Length && _frameState != HartFrameState.Ready)
            {
                switch (_frameState)
                {
                    case HartFrameState.None:
                        _frameState = HartFrameState.Preample;
                        break;

                    case HartFrameState.Preample:
                        _frameState = HartFrameState.Delimiter;
                        break;

                    case HartFrameState.Delimiter:
                        Delimiter = (HartDelimiter)commandBuffer[i];
                        i++;
                        _frameState = HartFrameState.Address;
                        break;

                    case HartFrameState.Address:
                        // The delimiter just read sets the width: 5 bytes for long, 1 for short.
                        // Bytes are taken most significant first and ORed into Address, so Address
                        // must start at 0.
                        int addressLen = IsLongAddress ? 5 : 1;
                        Address = Address | commandBuffer[i];
                        i++;
                        for (int j = 1; j < addressLen; j++)
                        {
                            Address = Address << 8;
                            Address = Address | commandBuffer[i];
                            i++;
                        }
                        
                        _frameState = HartFrameState.Command;
                        break;

                    case HartFrameState.Command:
                        Command = commandBuffer[i];
                        i++;
                        _frameState = HartFrameState.ByteCount;
                        break;

                    case HartFrameState.ByteCount:
                        CommandDataLength = commandBuffer[i];
                        // The byte count becomes DataSize as well. A count of zero skips straight
                        // to the check byte.
                        DataSize = CommandDataLength;
                        AllocDataBuffer();
                        i++;

                        if (CommandDataLength == 0)
                        {
                            _frameState = HartFrameState.CheckByte;
                        }
                        else
                        {
                            _frameState = HartFrameState.Status;
                        }
                        break;

                    // This state consumes no bytes. The status bytes remain inside Data and are
                    // picked out in the Data state.
                    case HartFrameState.Status:
                        if (DataSize != 0)
                        {
                            _frameState = HartFrameState.Data;
                        }
                        else
                        {
                            _frameState = HartFrameState.CheckByte;
                        }
                        break;
                    case HartFrameState.Data:
                        byte[] data = new byte[DataSize];
                        // Throws if the buffer holds fewer than DataSize bytes after the byte
                        // count.
                        Array.Copy(commandBuffer, i, data, 0, DataSize);
                        Data = data;
                        i += DataSize;

                        if (data != null)
                        {
                            // The first two data bytes are stored as Status1 and Status2. With a
                            // single data byte, neither is set.
                            if (data.Length > 1)
                            {
                                _Status1 = data[0];
                                _Status2 = data[1];
                            }
                        }
                        _frameState = HartFrameState.CheckByte;
                        break;

                    case HartFrameState.CheckByte:
                        CheckSum = commandBuffer[i];

                        // XORs every byte before the check byte, from the delimiter through the
                        // data. A mismatch only sets CheckSumError; the parsed fields stay filled.
                        int calCheckSum = 0;
                        for (int j = 0; j < i; j++)
                        {
                            calCheckSum ^= commandBuffer[j];
                        }

                        CheckSumError = false;
 
                        if (calCheckSum != CheckSum)
                        {
                            CheckSumError = true;
                        }
                        i++;
                        _frameState = HartFrameState.Ready;
                        break;
                }
            }
        }

        /// <summary>
        /// The buffer size is preambles + delimiter + address + command + byte count + check byte +
        /// data. For example, 5 preambles, a short address and no data give 10 bytes. The
        /// masterType argument only matters for command 11. PackAddress overwrites Address, and
        /// writing shifts it right by 8 per byte, so after Pack Address no longer holds the packed
        /// value.
        /// </summary>
        public byte[] Pack(HartMasterType masterType)
        {
            Guard.ArgumentNotNull(masterType, "masterType");
            int i = 0;
            int arraySize = 0;

            int addrLen = IsLongAddress ? 5 : 1;

            arraySize = PreampleCount + 1 + addrLen + 1 + 1 + 1;

            if (Data != null)
            {
                arraySize = arraySize + Data.Length;
                // The byte count follows Data's length cast to byte. If Data is null, the existing
                // CommandDataLength is kept and still added to the write position, so it must be 0
                // or the check byte lands past the buffer.
                CommandDataLength = (byte)Data.Length;
            }

            byte[] buffer = new byte[arraySize];

            for (; i < PreampleCount; i++)
            {
                buffer[i] = 0xFF;
            }

            buffer[i] = (byte)_Delimiter;
            i++;

            int addressLen = IsLongAddress ? 5 : 1;
            Int64 tmpAddress = Address;

            if (masterType == HartMasterType.PrimaryMaster)
            {
                tmpAddress |= IsLongAddress? 0x8000000000 : 0x80;
            }

            // Address bytes are written from the last position backward, so the most significant
            // byte comes first.
            int addressLocation = i + addressLen - 1;

            PackAddress();

            for (int j = 0; j < addressLen; j++)
            {

                buffer[addressLocation] = (byte)(_Address & 0xFF);
                addressLocation--;
                _Address = _Address >> 8;
                i++;
            }


            if (_Command == 11)
            {
                // After the loop, addressLocation sits one before the address. Stepping forward
                // reaches the first address byte, which is set to 0x80 or 0x00 according to the
                // masterType argument.
                addressLocation++;
                if (masterType == HartMasterType.PrimaryMaster)
                {
                    buffer[addressLocation] = 0x80;
                }
                else
                {
                    buffer[addressLocation] = 0x00;
                }
            }

            buffer[i] = Command;
            i++;

            buffer[i] = CommandDataLength;
            i++;


            if (Data != null)
            {
                Array.Copy(Data, 0, buffer, i, Data.Length);
            }

            i = i + CommandDataLength;

            byte calCheckSum = 0;
            // The check byte is the XOR of the delimiter through the data, skipping the preambles,
            // which is the same check Unpack performs.
            for (int j = PreampleCount; j < i; j++)
            {
                calCheckSum ^= buffer[j];
            }

            buffer[i] = calCheckSum;
            i++;

            return buffer;


        }
    }
}
