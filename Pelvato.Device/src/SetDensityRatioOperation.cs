/*
 * Sets the IsCalculateDensityRatio item to "1" when the CalculateDensityRatio selection reads true
 * and to "2" when EnterDensityRatio does, leaving it unchanged when neither is true; Execute
 * returns true in every case.
 */
using ProLink.Core.Client;
using ProLink.DeviceUI;
using System;
using System.Windows;

namespace Pelvato.Device
{
    public class SetDensityRatioOperation : OperationBase
    {
        public SetDensityRatioOperation(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            ProLink.Core.DataItemDefinition Ratio = base.Device.GetDataItemDefinition("IsCalculateDensityRatio");
            string[] strArray = new string[2]
      {
        "CalculateDensityRatio",
        "EnterDensityRatio"
      };
            // Both keys are checked in this order, so if both read true the later one wins and the
            // value ends as "2".
            foreach (string key1 in strArray)
            {
                if (Convert.ToBoolean(base._DeviceWidget.GetItem(key1).Value))
                {
                    string key2 = key1;
                    if (key2 != null)
                    {
                        if (key2 == "CalculateDensityRatio")
                            Ratio.Value = "1";
                        else if (key2 == "EnterDensityRatio")
                            Ratio.Value = "2";
                    }
                }
            }
            return true;
        }
    }
}
