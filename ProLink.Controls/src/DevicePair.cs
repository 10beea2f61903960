using System;
using System.Collections.Generic;
using System.Linq;

namespace ProLink.Controls
{
    /// <summary>
    /// Class to contain a pair of devices.
    /// </summary>
    public class DevicePair : IComparable
    {
        #region Private Members
        private object _firstDevice;
        private object _secondDevice;
        #endregion

        #region Public Properties

        /// <summary>
        /// The first device in the pair.
        /// </summary>
        public object FirstDevice
        { 
            get { return _firstDevice;  }
            set { _firstDevice = value; }
        }

        /// <summary>
        /// The second device in the pair.
        /// </summary>
        public object SecondDevice
        {
            get { return _secondDevice; }
            set { _secondDevice = value; }
        }
        #endregion

        #region Constructors
        /// <summary>
        /// Default constructor.
        /// </summary>
        public DevicePair()
        {

        }

        /// <summary>
        /// Constructs a modbus connection pair from the two devices.
        /// </summary>
        /// <param name="firstDevice">ModbusMasterConnection</param>
        /// <param name="secondDevice">ModbusConnection</param>
        public DevicePair(object firstDevice, object secondDevice)
        { 
            _firstDevice = firstDevice;
            _secondDevice = secondDevice;
        }
        #endregion

        /// <summary>
        /// Equals is order-insensitive, so this hash combines the device reference hashes
        /// in an order-insensitive way, keeping equal pairs hashing alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Combine reference hashcodes of both devices, independent of order.
            return unchecked(System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(_firstDevice) +
                             System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(_secondDevice));
        }

        #region Object overrides

        /// <summary>
        /// Pairs are equal in either order, (A,B) == (B,A), and devices are compared by reference.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
                return false;

            DevicePair pair = obj as DevicePair;
            if (pair == null)
                return false;

            return (    (FirstDevice == pair.FirstDevice    && SecondDevice == pair.SecondDevice) ||
                        (SecondDevice == pair.FirstDevice   && FirstDevice == pair.SecondDevice));
        }
        #endregion

        #region IComparable Members

        /// <summary>
        /// Gives only 0 (equal in either order) or 1, so it supports equality tests but not a sort
        /// order. A non-DevicePair argument makes pair null and throws.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj == null)
                return 1;

            DevicePair pair = obj as DevicePair;
            if (FirstDevice == pair.FirstDevice && SecondDevice == pair.SecondDevice ||
                SecondDevice == pair.FirstDevice && FirstDevice == pair.SecondDevice)
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }
        #endregion
    }

    /// <summary>
    /// List of DevicePair objects.
    /// </summary>
    public class DevicePairList : System.Collections.Generic.List<DevicePair>
    {

    }
}
