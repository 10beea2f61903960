/*
 * Integer update-rate codes; in C# a leading zero does not mean octal, so 00 and 02 are simply 0
 * and 2.
 */
namespace ProLink.DeviceUI
{
	public static class GalravioDeviceUpdateRate
	{
		public const int UPDATE_NORMAL		= 20;
		public const int UPDATE_SPECIAL 	= 100;
		public const int UPDATE_HART_NORMAL 	= 00;
		public const int UPDATE_HART_SPECIAL 	= 02;
		public const int UPDATE_GEN5_SPECIAL	= 200;
	}
}
