/*
 * Named byte masks for device status flags, with each one being a single bit.
 */
namespace ProLink.DA.HART
{
	/// <summary>
	/// Constants to represent Device Status Codes
	/// </summary>
	internal static class DeviceStatusCode
	{
		/// <summary>
		/// The values run from 0x80 down to 0x01 with no overlap, so any mix of flags fits in one
		/// byte.
		/// </summary>
		public static readonly byte DEVICE_MALFUNCTION = 0x80;
		public static readonly byte CONFIG_CHANGED = 0x40;
		public static readonly byte COLD_START = 0x20;
		public static readonly byte MORE_STATUS = 0x10;
		public static readonly byte PV_AO_FIXED = 0x08;
		public static readonly byte PV_AO_SATURATED = 0x04;
		public static readonly byte NPV_OOL = 0x02;
		public static readonly byte PV_OOL = 0x01;

	}
}
