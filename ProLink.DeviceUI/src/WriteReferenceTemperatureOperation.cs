/*
 * Translates a pending DefaultRefTemp choice into the API reference temperature and temperature
 * unit items before running the base write. When DeathByStupidity returns true, a user value of 15
 * or 60 sets APITEC_TemperatureUnit, APIReferenceTemp and, in simulation or offline mode,
 * TemperatureUnitCode as user values, then base.Execute runs. If that fails, DefaultRefTemp is
 * marked hot again.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    public class WriteReferenceTemperatureOperation : WriteHotItemsOperation, IOperation, IDisposable
    {
        public WriteReferenceTemperatureOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            bool retVal = true;
            if (DeathByStupidity())
            {
                EnumDataItem item = _DeviceWidget.GetItem("DefaultRefTemp") as EnumDataItem;
                int referenceTemperature = 0;
                int temperatureUnit = 0;

                if (item != null && item.IsHot && item.UserValue != null)
                {
                    // A value that fails to parse becomes 0 and, like any value other than 15 or
                    // 60, leaves nothing set.
                    Int32.TryParse(item.UserValue.ToString(), out int temperatureForCompare);
                    switch (temperatureForCompare)
                    {
                        case 15:
                            referenceTemperature = 15;
                            temperatureUnit = 32;
                            break;
                        case 60:
                            referenceTemperature = 60;
                            temperatureUnit = 33;
                            break;
                    }
                }

                // Both values stay 0 unless one of the two cases matched, so no extra items are
                // set before base.Execute.
                if (referenceTemperature != 0 && temperatureUnit != 0)
                {
                    DataItem tempTempsUnit = _DeviceWidget.GetItem("APITEC_TemperatureUnit");
                    if (tempTempsUnit != null)
                    {
                        tempTempsUnit.SetUserValue(temperatureUnit);
                    }

                    if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
                    {
                        DataItem tempTempsUnitCode = _DeviceWidget.GetItem("TemperatureUnitCode");
                        if (tempTempsUnitCode != null)
                        {
                            tempTempsUnitCode.SetUserValue(temperatureUnit);
                        }
                    }

                    DataItem tempDitItem = _DeviceWidget.GetItem("APIReferenceTemp");
                    if (tempDitItem != null)
                    {
                        tempDitItem.SetUserValue(referenceTemperature);
                    }
                }
                retVal = base.Execute();

                if (retVal == false && referenceTemperature != 0 && item != null)
                {
                    // Keeps the chosen reference temperature pending after a failed write.
                    item.IsHot = true;
                }
                return (retVal);
            }
            // Reached only when DeathByStupidity returns false, and reports true even though
            // nothing was written.
            return (retVal);
        }
    }
}
