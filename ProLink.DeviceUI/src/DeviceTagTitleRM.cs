/*
 * Display titles for a second set of device models, kept apart from DeviceTagTitle; two entries
 * combine a pair of model names in one title string.
 */
namespace ProLink.DeviceUI
{
	public static class DeviceTagTitleRM
	{
		public const string TYPE_8800D			= "8800D";
		public const string TYPE_8600D			= "8600D";
		public const string TYPE_8800DHR7		= "8800D HR7";
		public const string TYPE_8712E			= "8712E";
		public const string TYPE_8712H			= "8712H";
		public const string TYPE_8732E			= "8732E";
		public const string TYPE_8732EHR7		= "8732E HR7";
        public const string TYPE_8732E_8712E    = "8712EM/8732EM";
        public const string TYPE_8732E_8712E_H7 = "8712EM/8732EM HART 7";

	}
}
