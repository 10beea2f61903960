/*
 * Exposes four curve label strings kept under the CurveLabels section of the settings file, with
 * SettingsBase doing every read and write. A label that is missing or blank reads back as an empty
 * string. Initialize must run first; DeviceSettings.Initialize does this with its own path.
 */
namespace ProLink.Core
{
    public class CMCurveLabels : SettingsBase
    {
        public string Curve1Label
        {
            get
            {
                return GetValue("CurveLabels", "Curve1", "");
            }
            set
            {
                // A null label throws at ToString before anything is written.
                SetValue("CurveLabels", "Curve1", value.ToString());
            }
        }

        public string Curve2Label
        {
            get
            {
                return GetValue("CurveLabels", "Curve2", "");
            }
            set
            {
                SetValue("CurveLabels", "Curve2", value.ToString());
            }
        }

        public string Curve3Label
        {
            get
            {
                return GetValue("CurveLabels", "Curve3", "");
            }
            set
            {
                SetValue("CurveLabels", "Curve3", value.ToString());
            }
        }

        public string Curve4Label
        {
            get
            {
                return GetValue("CurveLabels", "Curve4", "");
            }
            set
            {
                SetValue("CurveLabels", "Curve4", value.ToString());
            }
        }

    }
}
