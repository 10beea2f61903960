/*
 * Numeric transmitter model codes, most written in hex with the decimal value in the trailing
 * comment. Some codes repeat: 0x16 (22) is both TYPE_MVD_9739 and TYPE_FORK, and 0x17 (23) is both
 * TYPE_CDM and TYPE_Mercury. A switch cannot use both names of such a pair as case labels, and a
 * code read from a device cannot by itself tell the pair apart.
 */
namespace ProLink.DeviceUI
{
	public static class GalravioTransmitter
	{
		public const int TYPE_2700_CONFIGIO	= 0x24; //36
		public const int TYPE_1500			= 0x25; //37
		public const int TYPE_2700_ISOUTPUT = 0x26; //38
		public const int TYPE_1700_ISOUTPUT = 0x27; //39
		public const int TYPE_1700_ANALOG	= 0x29; //41
		public const int TYPE_2700_ANALOG	= 0x2A; //42
		public const int TYPE_2700_FIELDBUS	= 0x2B; //43
		public const int TYPE_2700_PROFIBUS	= 0x2C; //44
		public const int TYPE_2750_CONFIGIO	= 0x2D; //45
		public const int TYPE_700_CORE		= 0x28; //40
		public const int TYPE_800_ECP		= 0x32; //50
		public const int TYPE_1400_ANALOG	= 0x33; //51
		public const int TYPE_2400_ANALOG	= 0x34; //52
		public const int TYPE_2400_FIELDBUS	= 0x35; //53
		public const int TYPE_2400_DEVICENET= 0x36; //54
		public const int TYPE_2400_PROFIBUS	= 0x37; //55
		public const int TYPE_FMT			= 0x39; //57
		public const int TYPE_2200S			= 0x3A; //58
		public const int TYPE_FMT_PROFIBUS	= 0x3B; //59
		public const int TYPE_800M_ECP		= 0x50; //80
		public const int TYPE_IFT_9701_03	= 0x1E; //30
		public const int TYPE_RFT_9712		= 0x07; //7
		public const int TYPE_RFT_9739		= 0x15; //21
		public const int TYPE_RFT_9709		= 0x21; //33  RM CORE
		public const int TYPE_ALTUS_NOC		= 0x3C; //60
		public const int TYPE_SERIES3000    = 0x41;//65  CMF030
		/// <summary>
		/// 999 and 998 lie far above every other code in this class, so neither can collide with a
		/// model code listed here.
		/// </summary>
		public const int TYPE_ALL			= 0x3E7; //999
		public const int TYPE_MVD			= 0x3E6; //998
		public const int TYPE_MVD_9739		= 0x16;	//22
        public const int TYPE_Neptune_LNG   = 0x18;	//24
        public const int TYPE_2500			= 0x169; //361
        public const int TYPE_2700AQIMING   = 0x1A5; //421
        // only for GALRAVIO
        public const int TYPE_ORION			= 0x3D; //61
		public const int TYPE_FORK			= 0x16; //22
		public const int TYPE_CDM			= 0x17; //23
		/// <summary>
		/// TYPE_FDM is 0, the same as an int field's default value, so a code that was never set
		/// reads as this type.
		/// </summary>
		public const int TYPE_FDM			= 0;
		// for Gen5
		public const int TYPE_Gen5				= 70;
		public const int TYPE_5700IS			= 71;
		public const int TYPE_5700E				= 72;	
		public const int TYPE_5700F				= 73;	
		public const int TYPE_5700P				= 74;
		// only for GALRAVIO
		public const int TYPE_Mercury			= 0x17; //23
		public const int TYPE_4200				= 0x4B; //75
		public const int TYPE_4700				= 0x4C; //76
	}
}
