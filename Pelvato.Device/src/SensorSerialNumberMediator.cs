/*
 * At subscription start, limits the sensor serial number text field to 8 characters on HART
 * devices, and on Modbus devices whose software revision is above 43.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    internal class SensorSerialNumberMediator : WidgetMediatorBase
    {
        public SensorSerialNumberMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            IProLinkControl control = _DeviceWidget.GetControl("SensorSerialNumber_UINT32"); 
            
            if (control != null)
            {
                TextControl sensorSerialNo = control as TextControl;
				
				if (sensorSerialNo != null)
				{
					// The && binds tighter than ||, so HART alone is enough and the revision check
					// applies only to Modbus; a Modbus device at revision 43 keeps its existing
					// MaxLength.
					if(Device.IsFeatureEnabled("IsHart") || Device.IsFeatureEnabled("IsModbus") && ((ProLink.Core.Device)(Device)).Identity.SoftwareRevision >43)
                    {   
					  sensorSerialNo.MaxLength = 8;
                    }
				}
            }

        }
    }
}
