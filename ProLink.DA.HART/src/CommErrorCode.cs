/*
 * Named byte values for communication errors and command response codes, kept in one static class
 * with no logic; the two groups are separated by the 0x80 bit.
 */
namespace ProLink.DA.HART {
	/// <summary>
	/// Constants to represent communication error codes.
	/// </summary>
	internal static class CommErrorCode {
		/// <summary>
		/// Each COM_ERR value is the 0x80 bit plus exactly one lower bit, from 0x01 up to 0x40, so
		/// the flags can be tested bit by bit; COMMUNICATION_ERROR is the 0x80 bit alone.
		/// </summary>
		public static readonly byte COMMUNICATION_ERROR = 0x80;
		public static readonly byte COM_ERR_UNDEFINED = 0x81;
		public static readonly byte COM_ERR_BUFFER_OVERFLOW = 0x82;
		public static readonly byte COM_ERR_RESERVED = 0x84;
		public static readonly byte COM_ERR_LONGITUD_PARITY = 0x88;
		public static readonly byte COM_ERR_FRAMING = 0x90;
		public static readonly byte COM_ERR_RCVR_OVERRUN = 0xA0;
		public static readonly byte COM_ERR_VERTICAL_PARITY = 0xC0;


		/// <summary>
		/// All of these values stay below 0x80, and several, such as 0x03 and 0x0B, combine bits,
		/// so they are whole codes rather than single flags.
		/// </summary>
		public static readonly byte ERR_NONE = 0x00;
		public static readonly byte ERR_INVALID_SELECTION = 0x02;
		public static readonly byte ERR_PARAMETER_TOO_LARGE = 0x03;
		public static readonly byte ERR_PARAMETER_TOO_SMALL = 0x04;
		public static readonly byte ERR_TOO_FEW_DATA_BYTES = 0x05;
		public static readonly byte ERR_XMTR_SPECIFIC = 0x06;
		public static readonly byte ERR_WRITE_PROTECTED = 0x07;
		public static readonly byte WARN_SET_NEAREST = 0x08;
		public static readonly byte MULTIDROP_MODE = 0x0B;
		public static readonly byte ERR_ACCESS_RESTRICTED = 0x10;
		public static readonly byte ERR_BUSY = 0x20;
		public static readonly byte ERR_NO_COMMAND = 0x40;
	}
}
