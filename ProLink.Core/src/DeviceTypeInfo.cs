/*
 * Pairs a device type code with a vendor code, as public string fields set by the constructor.
 */
using System;

namespace ProLink.Core
{
	class DeviceTypeInfo
	{
		public string DeviceTypeCode = String.Empty;
		public string VenderCode = String.Empty;

		public DeviceTypeInfo(string Typecode, string venderCode) 
		{
			this.DeviceTypeCode = Typecode;
			this.VenderCode = venderCode;
		}
	}
}
