/*
 * Maps the widget's ResponseTime choice to two filter values written to the device, and does
 * nothing for HART devices. A value of "0" writes 0.01 and 0.04, "1" writes 0.1 and 0.1, and any
 * other value writes the 0.0 defaults. Both values are sent as text, write statuses are not
 * checked, and true is returned in every case.
 */
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Response Time operation class
    /// </summary>
    public class ResponseTimeOperation : OperationBase
    {
        public ResponseTimeOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // These defaults are written when the value is neither "0" nor "1".
            double density = 0.0;
            double temperature = 0.0;

            EnumDataItem item = _DeviceWidget.GetItem("ResponseTime") as EnumDataItem;
            // For HART devices Execute returns true before anything is written.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                return true;
            }

            if (item != null && item.Value != null)
            {

                if (item.Value.ToString() == "0")
                {
                    density = 0.01;
                    temperature = 0.04;
                }
                else if (item.Value.ToString() == "1")
                {
                    density = 0.1;
                    temperature = 0.1;
                }
                string strDensity = density.ToString();
                string strTemperature = temperature.ToString();
                Device.Write("ChainFrequencyFilter", strDensity);
                Device.Write("ChainPhaseFilter", strTemperature);
			  
                return true;
            }
            
             return true;
        }
    }
}
