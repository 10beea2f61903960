/*
 * Holds one named HART value of fixed byte length and converts it to and from wire bytes according
 * to a data type name. Pack turns Value into Length bytes: big-endian for numbers, six bits per
 * character for packed text and one byte per character for plain text. It also stores the result
 * in Data. Unpack reads a received buffer back into Value using the same type, so both directions
 * depend on DataType naming one of the HartBaseDataTypes cases.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartParameter
    {
        #region Data

        private readonly string _name;
        private object _value;
        private readonly int _length;
        private string _dataType;
        private byte[] _data;

        public string Name
        {
            get { return _name; }
        }
        public object Value
        {
            get { return _value; }
            set { _value = value; }
        }
        public int Length
        {
            get { return _length; }
        }
        public string DataType
        {
            get { return _dataType; }
            set { _dataType = value; }
        }
       

        #endregion

        #region Constructor

        /// <summary>
        /// Rejects a null or empty name but not the data type. If the type is left null, Pack and
        /// Unpack fall to their default case and throw.
        /// </summary>
        public HartParameter(string name, int length, string hartDataType)
        {
            Guard.StringNotNullOrEmpty(name, "name");
            Guard.ArgumentNotNull(length,"length");
            Guard.StringNotNullOrEmpty(name, "name");
            _name = name;
            _length = length;
            _dataType = hartDataType;
        }

        /// <summary>
        /// Also rejects a null or empty data type and sets the initial value that Pack will encode.
        /// </summary>
        public HartParameter(string name, int length, string hartDataType, object value)
        {
            Guard.StringNotNullOrEmpty(name, "name");
            Guard.StringNotNullOrEmpty(hartDataType, "hartDataType");
            Guard.ArgumentNotNull(length, "length");
            _name = name;
            _length = length;
            _dataType = hartDataType;
            _value = value;
        }

        
        #endregion


        #region Packing /Unpacking mechanism

        /// <summary>
        /// Set by each successful Pack to the bytes it returned.
        /// </summary>
        public byte[] Data { get { return _data; } set { _data = value; } }

        /// <summary>
        /// Packing method to pack the value into the bytes
        /// </summary>
        public byte[] Pack()
        {
            
            
            
            
            // Every case fills this array of Length bytes. A numeric case whose value is shorter
            // than Length makes Array.Copy throw.
            byte[] data = new byte[_length];
            switch (_dataType)
            {
                case HartBaseDataTypes.Bool:
                   
                    data[0] = Convert.ToBoolean(_value) ? (byte) 1 : (byte) 0;
                    break;

                case HartBaseDataTypes.Byte:
                   
                    // A text such as "-5" does not parse as a byte, so TryParse leaves 0 and 0 is
                    // written, where Convert.ToByte would throw.
                    if (_value != null && _value.ToString().Contains("-"))
                    {
                        byte negResult;
                        byte.TryParse(_value.ToString(), out negResult);
                        data[0] = negResult;
                    }
                    else data[0] = Convert.ToByte(_value);
                    break;

                case HartBaseDataTypes.Float:
                    float val = Convert.ToSingle(_value);

                    if (float.IsNaN(val))
                    {
                        // NaN is written as this fixed four-byte pattern instead of the bytes
                        // BitConverter would give.
                        Array.Copy(new byte[] { 0x7f,0xa0,0x00,0x00 },0,data,0,_length);
                    }
                    else
                    {
                        byte[] datav = BitConverter.GetBytes(val);
                        // BitConverter yields host byte order; on a little-endian host the
                        // reversal gives big-endian order. Example: 1.0f becomes 3F 80 00 00.
                        Array.Reverse(datav);
                        Array.Copy(datav, 0, data, 0, _length);
                    }
                    break;

                case HartBaseDataTypes.Int24:
                    
                    { 
                        byte[] datav = BitConverter.GetBytes(Convert.ToInt32(_value));
                        Array.Reverse(datav);
                        // Takes the low three of the four big-endian bytes. Example: 0x012345
                        // gives 00 01 23 45, and copying from index 1 writes 01 23 45.
                        Array.Copy(datav, 1, data, 0, _length);
                        break;
                    }
                case HartBaseDataTypes.Int32:
                    {
                        byte[] datav = BitConverter.GetBytes(Convert.ToInt32(_value));
                        // Big-endian two's complement. Example: -2 becomes FF FF FF FE.
                        Array.Reverse(datav);
                        Array.Copy(datav, 0, data, 0, _length);
                        break;
                    }

                    case HartBaseDataTypes.UInt32:
                    {
                    byte[] datav = BitConverter.GetBytes(Convert.ToUInt32(_value));
                    Array.Reverse(datav);
                    Array.Copy(datav, 0, data, 0, _length);
                    break;
                    }

                case HartBaseDataTypes.Int16:
                    {
                        // Same reversal for 16-bit values. Example: -2 becomes FF FE, and the
                        // UInt16 value 0x1234 becomes 12 34.
                        byte[] datav = BitConverter.GetBytes(Convert.ToInt16(_value));
                        Array.Reverse(datav);
                        Array.Copy(datav, 0, data, 0, _length);
                        break;
                    }
                case HartBaseDataTypes.UInt16:
                    {
                        byte[] datav = BitConverter.GetBytes(Convert.ToUInt16(_value));
                        Array.Reverse(datav);
                        Array.Copy(datav, 0, data, 0, _length);
                        break;
                    }

                case HartBaseDataTypes.Packed:
                    {
                        // Value must be a string here, otherwise the cast throws. It is
                        // upper-cased before packing.
                        string UnPackedString = (string) _value;
                        UnPackedString = UnPackedString.ToUpper();
                        
                        // Four 6-bit characters fill three bytes. Example: Length 6 gives 48 bits,
                        // which holds 8 characters, so the loop below runs twice.
                        var numOfPupous = (_length * 8) / 6; //total number of 6-bit characters
                        var pupouChar = new byte[UnPackedString.Length];
                        var sourceChar = UnPackedString.ToCharArray();

                        int sourceCount = 0, trgCount = 0;

                        for (; trgCount < UnPackedString.Length; trgCount++)
                        {
                            pupouChar[trgCount] = trgCount < UnPackedString.Length ? (byte)sourceChar[trgCount] : (byte)' ';
                        }

                        int charCount = 0;
                        for (; numOfPupous > 0; numOfPupous -= 4)
                        {
                            // Each character keeps its low six bits, and positions past the text
                            // are padded with 0x20. Example: "AB" gives 01, 02, 20, 20, which pack
                            // to 0x042820.
                            uint byteR = 0; //24bit integer
                            for (int i = 0; i < 4; i++)
                            {
                                byteR <<= 6;
                                if (charCount < UnPackedString.Length)
                                {
                                    byteR |= (byte) (pupouChar[charCount] & 0x3f);
                                }
                                else byteR |= 0x20; //append space

                                charCount++;
                            }

                            //Packed data from here
                            byte[] PackedBytes = BitConverter.GetBytes(byteR);
                            // BitConverter puts the least significant byte first, so indexes 2
                            // down to 0 write the 24-bit group most significant first. Example:
                            // 0x042820 is written as 04 28 20.
                            for (int i = 2; i >= 0; i--)
                            {
                                data[sourceCount] = PackedBytes[i];
                                sourceCount++;
                            }
                        }
                        
                        break;
                    }

                case HartBaseDataTypes.String:
                    {
                        // Each character keeps only its low eight bits. Longer text is cut at
                        // Length and shorter text leaves zero bytes after it.
                        char[] str = Convert.ToString(_value).ToCharArray();
                        data = new byte[_length];
                        for (int i = 0; i < str.Length && i < data.Length; i++)
                        {
                            data[i] = (byte)str[i];
                        }
                        break;

                    }

                default:
                    throw new NotImplementedException("Data Type not implemented");
                
            }
            Data = data;
            return data;
        }


       
        /// <summary>
        ///  Unpacking method to unpack the bytes into the value
        /// </summary>
        /// <param name="dataBuffer"></param>
        public void Unpack(byte[] dataBuffer)
        {
            // Rejects a null or empty buffer; each case below then reads only as many leading
            // bytes as its type needs.
            Guard.CollectionNotNullOrEmpty(dataBuffer, "dataBuffer");
            switch (_dataType)
            {
                case HartBaseDataTypes.Bool:
                    // Only a byte exactly equal to 1 reads as true; any other value is false.
                    _value = dataBuffer[0] == 1;
                    break;
                case HartBaseDataTypes.Byte:
                    _value = dataBuffer[0];
                    break;
                case HartBaseDataTypes.Float:

                    byte[] valueInBytes = new byte[4];
                    // The four big-endian bytes are reversed into host order before conversion,
                    // the inverse of Pack.
                    valueInBytes[0] = dataBuffer[3];
                    valueInBytes[1] = dataBuffer[2];
                    valueInBytes[2] = dataBuffer[1];
                    valueInBytes[3] = dataBuffer[0];
                   _value = BitConverter.ToSingle(valueInBytes, 0);
                    break;
                case HartBaseDataTypes.Int16:
                    {
                        // Reverses the caller's array in place, so the buffer must hold exactly
                        // the two value bytes and is left reversed afterwards.
                        Array.Reverse(dataBuffer);
                        _value = BitConverter.ToInt16(dataBuffer, 0);
                        break;
                    }
                case HartBaseDataTypes.UInt16:
                    {
                        Array.Reverse(dataBuffer);
                        _value = BitConverter.ToUInt16(dataBuffer, 0);
                        break;
                    }

                case HartBaseDataTypes.Int24:
                    {
                        // Builds the value from three big-endian bytes and stores it as an
                        // unsigned value without sign extension. Example: 01 23 45 gives 0x012345.
                        uint valueTemp = 0;
                        int index = 0;
                        for (int count = 0; count < 3; count++)
                        {
                            valueTemp <<= 8;
                            valueTemp |= dataBuffer[index];
                            index++;
                        }
                        _value = valueTemp;
                    }
                    break;

                case HartBaseDataTypes.Int32:
                case HartBaseDataTypes.UInt32:
                {
                    uint valueTemp = 0;
                    int index = 0;
                    for (int count = 0; count < 4; count++)
                    {
                        valueTemp <<= 8;
                        valueTemp |= dataBuffer[index];
                        index++;
                    }
                    // Int32 reinterprets the same 32 bits as signed. Example: FF FF FF FE gives -2
                    // for Int32 and 4294967294 for UInt32.
                    _value = _dataType == HartBaseDataTypes.Int32 ? (object) unchecked((int) valueTemp) : valueTemp;
                }
                    break;

                case HartBaseDataTypes.Packed:
                {
                    var source = new byte[_length];
                    // Every three source bytes give four characters, so the buffer must hold at
                    // least Length bytes.
                    var output = new char[((_length * 4)/3)];

                    Array.Copy(dataBuffer,0,source,0,source.Length);
                    int sourceCount = 0, trgCount = 0;

                    for (; sourceCount < source.Length; sourceCount += 3)
                    {
                        var packedVal = 0u;
                        for (int i = sourceCount; i < sourceCount + 3; i++)
                        {
                            packedVal <<= 8;
                            packedVal |= source[i];
                        }

                        // Shifting the 24 bits to the top lets each pass take the highest six bits
                        // as one character.
                        packedVal <<= 8;
                        for (int i = 0; i < 4; i++)
                        {
                            var uPup = (byte)((packedVal & 0xFC000000u) >> 26);
                            // Six-bit values with bit 0x20 clear get 0x40 added, which maps them
                            // back into the upper-case letter range. Example: 04 28 20 decodes to
                            // 'A', 'B', ' ', ' '.
                            uPup = ((uPup & 0x20) == 0x20) ? uPup : (byte)(uPup | 0x40);
                            output[trgCount] = (char)uPup;
                            packedVal <<= 6;
                            trgCount++;
                        }
                    }
                    // A null trim set removes trailing whitespace, so the padding added by Pack
                    // disappears. Example: "AB  " becomes "AB".
                    _value = new string(output).TrimEnd((char[]) null);
                }
                    break;

                case HartBaseDataTypes.String:
                    {
                        var dst = new char[dataBuffer.Length];
                        for (int i = 0; i < dataBuffer.Length; i++)
                        {
                            dst[i] = (char) dataBuffer[i];
                        }
                        var dstString = new string(dst);
                        // Spaces and NUL bytes are removed from both ends, including the zero fill
                        // left by Pack.
                        _value = dstString.Trim(new char[] {' ', '\0'});
                    }
                    break;

                default:
                    throw new Exception("Case not found Invalid or uncompleted data type");
            }
        }

        #endregion
    }
}
