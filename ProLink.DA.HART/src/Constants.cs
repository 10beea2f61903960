using System;

namespace ProLink.DA.HART
{
	/// <summary>
	/// All HART Data Link Layer Constants are defined here
	/// </summary>
	public enum HartFrameState
	{
		None = 0,
		/// <summary>
		/// Receive parser states, in the order a frame's fields arrive; Ready means a full frame
		/// has been received.
		/// </summary>
		Preample = 1,
		Delimiter = 2,
		Address = 3,
		Command = 4,
		ByteCount = 5,
		Status = 6,
		Data = 7,
		CheckByte = 8,
		Ready = 9,
	}

	/// <summary>
	/// HART Communication Failure Reason enumerations
	/// </summary>
	public enum HartErrorCode
	{
		NoError = 0,
		READ_ERROR = 1,
	}

	/// <summary>
	/// HART Frame Type enumerations
	/// </summary>
	public enum HartFrameType
	{
		Long = 0,
		Short = 1,
	}

	/// <summary>
	/// HART Address Type enumerations
	/// </summary>
	public enum HartAddressType
	{
		Short = 0,
		Long = 1,
	}

	/// <summary>
	/// HART Master Type enumerations
	/// </summary>
	public enum HartMasterType
	{
		/// <summary>
		/// PrimaryMaster is 1 and SecondaryMaster is 0; these values follow the master bit, not
		/// declaration order.
		/// </summary>
		PrimaryMaster = 1,
		SecondaryMaster = 0,
	}

	/// <summary>
	/// HART Network Usage Status enumerations
	/// </summary>
	public enum NetworkUsageStatus
	{
		None = 0,
		Idle = 1,
		PrimaryMasterToSlave = 2,
		SecondaryMasterToSlave = 3,
		SlaveToPrimaryMaster = 4,
		SlaveToSecondaryMaster = 5,
		BurstToPrimaryMaster = 6,
		BurstToSecondaryMaster = 7
	}

	/// <summary>
	/// HART Connection Type Enum
	/// </summary>
	public enum HartConnectionType
	{
		NONE = 0,
		RS_485 = 1,
		BEL_202 = 2,
		RS_485_SIM = 3,
		BEL_202_SIM = 4
	}

	/// <summary>
	/// HART Delimiter enum
	/// Bit6 = 1 is long char mode and Bit6=0 is Short Char Mode. Bit7 should be Zero for short char mode and one for same in long char mode.
	/// </summary>
	public enum HartDelimiter : byte
	{
		/// <summary>
		/// Short delimiters 0x01, 0x02 and 0x06 give burst, master-to-slave and slave-to-master
		/// frames; setting bit 7 (0x80) gives the long-address form of each.
		/// </summary>
		BurstFrame = 0x01,
		MasterToSlave = 0x02,
		SlaveToMaster = 0x06,
		BurstFrameLong = 0x81,
		MasterToSlaveLong = 0x82,
		SlaveToMasterLong = 0x86,
		/// <summary>
		/// These two are masks, not delimiters: 0x07 isolates the frame-type bits and 0x80 tests
		/// for long addressing.
		/// </summary>
		ShortFrameMask = 0x07,
		LongFrameMask = 0x80
	}
}
