/*
 * Reads the names of six curves from a device into static storage so item lists can label curve
 * entries without reading the device again. The constructor puts the device in a static field
 * shared by every instance. GetIndividualCurveNames must then be called to fill the names: it
 * steps CurveConfigurationIndex through 0 to 5, reads CurveNName_Str12 after each step, and writes
 * the original index back. BindableSpecialEnumDataItem.GetIndividualCurveNames reads the cached
 * names.
 */
namespace ProLink.Core.Client
{
    public class CMCurveNames
    {
        /// <summary>
        /// The names start empty and are shared by all instances, so the last device read wins and
        /// lookups before any read give empty text.
        /// </summary>
        private static string _Curve1 = string.Empty;
        private static string _Curve2 = string.Empty;
        private static string _Curve3 = string.Empty;
        private static string _Curve4 = string.Empty;
        private static string _Curve5 = string.Empty;
        private static string _Curve6 = string.Empty;

        public static string Curve1
        {
            get
            {
                return _Curve1;
            }
            set
            {
                _Curve1 = value;
            }
        }

        public static string Curve2
        {
            get
            {
                return _Curve2;
            }
            set
            {
                _Curve2 = value;
            }
        }

        public static string Curve3
        {
            get
            {
                return _Curve3;
            }
            set
            {
                _Curve3 = value;
            }
        }

        public static string Curve4
        {
            get
            {
                return _Curve4;
            }
            set
            {
                _Curve4 = value;
            }
        }

        public static string Curve5
        {
            get
            {
                return _Curve5;
            }
            set
            {
                _Curve5 = value;
            }
        }
        public static string Curve6
        {
            get
            {
                return _Curve6;
            }
            set
            {
                _Curve6 = value;
            }
        }

        /// <summary>
        /// Static, so a new instance replaces the device used by all instances.
        /// </summary>
        private static ClientNDDADevice Device;

        public CMCurveNames(ClientNDDADevice device)
        {
            Device = device;
        }
        public void GetIndividualCurveNames()
        {
            // The current index is saved first because each write changes which curve the device
            // reports; it is written back last so the device's selection ends as it began. Each
            // read must follow the write that selects its curve.
            ushort retValue = Device.ReadValue<ushort>("CurveConfigurationIndex");
            Device.Write("CurveConfigurationIndex", (object)0);
            Curve1 = Device.ReadValue<string>("CurveNName_Str12");
            Device.Write("CurveConfigurationIndex", (object)1);
            Curve2 = Device.ReadValue<string>("CurveNName_Str12");
            Device.Write("CurveConfigurationIndex", (object)2);
            Curve3 = Device.ReadValue<string>("CurveNName_Str12");
            Device.Write("CurveConfigurationIndex", (object)3);
            Curve4 = Device.ReadValue<string>("CurveNName_Str12");
            Device.Write("CurveConfigurationIndex", (object)4);
            Curve5 = Device.ReadValue<string>("CurveNName_Str12");
            Device.Write("CurveConfigurationIndex", (object)5);
            Curve6 = Device.ReadValue<string>("CurveNName_Str12");
            Device.Write("CurveConfigurationIndex", (object)retValue);

            // Without the IsHart feature, a name read as "0" becomes "Empty Curve"; with it, names
            // stay as read.
            if (!Device.IsFeatureEnabled("IsHart"))
            {
                if (Curve1 == "0")
                    Curve1 = "Empty Curve";
                if (Curve2 == "0")
                    Curve2 = "Empty Curve";
                if (Curve3 == "0")
                    Curve3 = "Empty Curve";
                if (Curve4 == "0")
                    Curve4 = "Empty Curve";
                if (Curve5 == "0")
                    Curve5 = "Empty Curve";
                if (Curve6 == "0")
                    Curve6 = "Empty Curve";
            }
        }
    }
}
