namespace ProLink.DeviceUI
{
	/// <summary>
	/// Display titles for transmitter models, used as plain string constants; several share a
	/// numeric model with GalravioTransmitter but the two tables are kept separately and must be edited
	/// together.
	/// </summary>
	public static class DeviceTagTitle
	{
		public const string TYPE_2700_CONFIGIO	= "2700C";
		public const string TYPE_1500			= "1500";
		public const string TYPE_2700_ISOUTPUT  = "2700I";
		public const string TYPE_1700_ISOUTPUT  = "1700I";
		public const string TYPE_1700_ANALOG	= "1700A";
		public const string TYPE_2700_ANALOG	= "2700A";
		public const string TYPE_2700_FIELDBUS	= "2700F";
		public const string TYPE_2700_PROFIBUS	= "2700P";
		public const string TYPE_700_CORE		= "CP";
		public const string TYPE_NeptuneLNG     = "ECP820";
		public const string TYPE_800_ECP		= "ECP";
		public const string TYPE_2400_ANALOG	= "2400SA";
		public const string TYPE_2400_DEVICENET = "2400SD";
		public const string TYPE_2400_PROFIBUS	= "2400SP";
		public const string TYPE_FMT			= "FMT";
		public const string TYPE_2200S			= "2200S";
		public const string TYPE_FMT_PROFIBUS	= "FMTP";
		// MVD Direct Connect
		public const string TYPE_IFT_9701_03	= "IFT9701/03";
		public const string TYPE_RFT_9712		= "RFT9712";
		public const string TYPE_RFT_9739		= "RFT9739";
		public const string TYPE_SERIES3000     = "Series 3000";
		public const string TYPE_MVD_9739		= "MVD9739";
		public const string TYPE_2500			= "2500";
		// Gen5
		public const string TYPE_Gen5			= "5700C";
		public const string TYPE_5700IS			= "5700I";
		public const string TYPE_5700E			= "5700E";
		public const string TYPE_5700F			= "5700F";
		public const string TYPE_5700P			= "5700P";
		//Mercury
		public const string TYPE_Mercury        = "K Series";
		/// <summary>
		/// 4200
		/// </summary>
		public const string TYPE_4200			= "4200";
		/// <summary>
		/// altus noc
		/// </summary>
		public const string TYPE_ALTUS_NOC		= "ALTUS NOC";
	}
}
