using System;
using System.Linq;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// Sensor type is stored as a 16-character string, so it is matched against enumeration entries
	/// by text.
	/// </summary>
	public class characterizationWriteHotItemsOperation : PropertyGridWriteHotItemsOperation
	{
		public characterizationWriteHotItemsOperation(IDeviceWidget DeviceDataConfiguration) :
			base(DeviceDataConfiguration)
		{
		}

		// sensortype is a string, but it needs to act like an enumerated
		// type, so we have tied together strings on this screen.
		public override bool Execute()
		{
			bool softHotFlag = false;
			// sensortype can be null here; the guard above and the one on the
			// simulation branch protect its use.
			EnumDataItem sensortype = this._DeviceWidget.GetItem("SensorType_Str16") as EnumDataItem;
			if (sensortype != null)
			{
				// The hot flag is taken before base.Execute, because the write clears it.
				softHotFlag = sensortype.IsHot;
			}

			if (sensortype != null && Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))
			{
                // Offline or simulated devices do not convert the value, so the stored string is
                // matched without regard to case or padding and replaced with the entry's display
                // text. If nothing matches, it becomes the padded INVALID marker.
                var item = sensortype.Enumeration.Where(en => Convert.ToString(en.EnumItemDefinition.Value).Trim().ToLower() == Convert.ToString(sensortype.Value).Trim().ToLower()).FirstOrDefault();
                if (item == null)
                {
                    sensortype.Value = "INVALID         ";
                }
                else
                {
                    sensortype.Value = item.Text;
                }
			}

			bool RetVal = base.Execute();

			// After a write of the sensor type, the combo shows the value read back from the
			// device.
			if (softHotFlag == true)
				if (_DeviceWidget.GetControl("SensorType_Str16") is SelectControl c) 
					c.Combotext(Device.ReadValue<string>("SensorType_Str16"));

			return RetVal;
		}

	}
}
