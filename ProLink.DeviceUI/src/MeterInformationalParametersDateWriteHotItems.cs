/*
 * Checks the edited serial-number items before the base write runs, and stops the write with a
 * message box when a check fails. FinalAssemblyNumber uses the 32-bit rule on devices flagged
 * IsNonHARTDevice, and the 24-bit rule on other devices. SensorSerialNumber always uses the 24-bit
 * rule. Only items marked hot are checked, so a missing or unchanged item passes. For device type
 * 40, three hot string items are padded with spaces to fixed widths before the write.
 */
using System;
using System.Threading.Tasks;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
	public class MeterInformationalParametersDateWriteHotItems : PropertyGridWriteHotItemsOperation
	{
		public MeterInformationalParametersDateWriteHotItems(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		public override async Task<bool> ExecuteAsync()
		{
			bool isValidFinalAssemblyNumber;
			if (((WidgetOperationBase)this).Device.IsFeatureEnabled("IsNonHARTDevice"))
			{
				isValidFinalAssemblyNumber = await ValidateRangeFor32Bit(name: "FinalAssemblyNumber");
			}
			else
			{
				isValidFinalAssemblyNumber = await ValidateRangeFor24Bit(name: "FinalAssemblyNumber");
			}
			bool e;
			// Both checks finish before the result is tested, so when both fail the user sees two
			// messages.
			bool isValidSensorSerialNumber = (e = await ValidateRangeFor24Bit(name: "SensorSerialNumber"));
			if (!isValidFinalAssemblyNumber || !e)
			{
				// Returning false here means base.ExecuteAsync never runs, so nothing is written.
				return false;
			}
			if (((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 40)
			{
				int chars = 0;
				string[] array = new string[3] { "Tag_Str8", "UserMessage_Str32", "Description_Str16" };
				foreach (string s in array)
				{
					DataItem item = _DeviceWidget.GetItem(s);
					if (item != null && ((DataItemBase)item).IsHot)
					{
						switch (s)
						{
						case "Tag_Str8":
							chars = 8;
							break;
						case "UserMessage_Str32":
							chars = 32;
							break;
						case "Description_Str16":
							chars = 16;
							break;
						}
						((DataItemBase)item).Value = ((object)((DataItemBase)item).Value).ToString().PadRight(chars);
					}
				}
			}
			return await base.ExecuteAsync();
		}

		private string GetConvert24BitNum(uint number)
		{
			// Keeps the low 24 bits for the popup text. 16777216 becomes "0" and 16777217 becomes
			// "1".
			return (number & 0xFFFFFFu).ToString();
		}

		private async Task<bool> ValidateRangeFor24Bit(string name)
		{
			int min = 0;
			// 16777215 is 2^24 - 1, the largest value that fits in 24 bits.
			int max = 16777215;
			uint max32bit = uint.MaxValue;
			string str = string.Empty;
			// Starts as true, so a parsed value that matches none of the branches below still
			// counts as valid.
			bool isValid = true;
			string maxRange = "4 294 967 295";
			string maxRange24 = "16 777 215";
			DataItem dataItem = _DeviceWidget.GetItem(name);
			if (dataItem != null && ((DataItemBase)dataItem).IsHot)
			{
				if (dataItem.UserValue != null)
				{
					str = dataItem.UserValue.ToString();
				}
				uint val = 0u;
				// An empty string (which is what a null UserValue gives), a negative number, text
				// with non-digits, or a value above 4294967295 fails to parse and is invalid.
				if (uint.TryParse(str, out val))
				{
					if (val > max32bit && ((DataItemBase)dataItem).Name != "SensorSerialNumber")
					{
						isValid = false;
					}
					else if ((long)(ulong)val >= (long)min && (long)(ulong)val <= (long)max)
					{
						// Values from 0 to 16777215 always pass, on any device.
						isValid = true;
					}
					else if (((long)(ulong)val > (long)max && val <= max32bit && !((WidgetOperationBase)this).Device.IsFeatureEnabled("IsHart") && ((DataItemBase)dataItem).Name != "SensorSerialNumber") || (((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 70 && ((Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) >= 408 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) >= 40 && ((WidgetOperationBase)this).Device.IsFeatureSetMatch("IsSimulation Or IsOffline"))) && ((long)(ulong)val > (long)max && val <= max32bit)))
					{
						// Values above 24 bits are accepted with an informational popup in two
						// cases. The first is a FinalAssemblyNumber on a device without IsHart.
						// The second is device type 70 with revision 408 or later on Modbus, or
						// revision 40 or later in simulation or offline.
						await ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("RangePopup"), GetConvert24BitNum(val)), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
						isValid = true;
					}
					else if (((long)(ulong)val > (long)max && val <= max32bit && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsHart") && ((DataItemBase)dataItem).Name != "SensorSerialNumber") || (((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 70 && Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) >= 40 && (long)(ulong)val > (long)max && val <= max32bit && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsHart")))
					{
						// On IsHart devices, a FinalAssemblyNumber above 24 bits is accepted
						// without a popup. On device type 70 with revision 40 or later, any value
						// above 24 bits is accepted this way.
						isValid = true;
					}
					else if ((long)(ulong)val > (long)max && ((DataItemBase)dataItem).Name == "SensorSerialNumber" && ((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode != 70)
					{
						// On any device type other than 70, a SensorSerialNumber above 16777215 is
						// rejected.
						isValid = false;
					}
					else if ((long)(ulong)val > (long)max && ((((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 70 && Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) < 408 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) < 40 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsHart")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) < 40 && ((WidgetOperationBase)this).Device.IsFeatureSetMatch("IsSimulation"))) && ((DataItemBase)dataItem).Name == "SensorSerialNumber")
					{
						// On device type 70, older revisions reject an oversized
						// SensorSerialNumber. That means below 408 on Modbus, or below 40 on HART
						// or in simulation.
						isValid = false;
					}
				}
				else
				{
					isValid = false;
				}
				// && binds tighter than ||. Any invalid FinalAssemblyNumber gets the 32-bit range
				// text, and so does any invalid item on a type 70 device that meets one of the
				// newer-revision conditions. An invalid SensorSerialNumber on such a device
				// therefore returns here and never reaches the 24-bit message below.
				if (!isValid && ((DataItemBase)dataItem).Name == "FinalAssemblyNumber" || (!isValid && ((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 70 && ((Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) >= 408 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) >= 40 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsHart")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) >= 40 && ((WidgetOperationBase)this).Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))))
				{
					await ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("SerialNumberRangeWarningMessage"), maxRange), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
					return false;
				}
				// Remaining failures, such as an invalid SensorSerialNumber on other devices, show
				// the 24-bit range text.
				if ((!isValid && ((DataItemBase)dataItem).Name == "SensorSerialNumber") || (!isValid && ((Device)((WidgetOperationBase)this).Device).Identity.DeviceTypeCode == 70 && ((Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) < 408 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsModbus")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) < 40 && ((WidgetOperationBase)this).Device.IsFeatureEnabled("IsHart")) || (Convert.ToInt16(((Device)((WidgetOperationBase)this).Device).Identity.SoftwareRevision) < 40 && ((WidgetOperationBase)this).Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))))
				{
					await ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("SerialNumberRangeWarningMessage"), maxRange24), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
					return false;
				}
			}
			return true;
		}

		private async Task<bool> ValidateRangeFor32Bit(string name)
		{
			int min = 0;
			uint max = uint.MaxValue;
			string str = string.Empty;
			bool isValid = false;
			string maxRange = "4 294 967 295";
			DataItem dataItem = _DeviceWidget.GetItem(name);
			// When the item under the given name is absent, the check falls back to the item named
			// FinalAssemblyNumber_Int32.
			if (dataItem == null)
			{
				dataItem = _DeviceWidget.GetItem("FinalAssemblyNumber_Int32");
			}
			if (dataItem != null && ((DataItemBase)dataItem).IsHot)
			{
				if (dataItem.UserValue != null)
				{
					str = dataItem.UserValue.ToString();
				}
				uint val = 0u;
				// The accepted range is 1 to 4294967294. "0" fails, "4294967295" fails, and
				// unparsable text fails.
				if (uint.TryParse(str, out val) && (long)(ulong)val > (long)min && val < max)
				{
					isValid = true;
				}
				if (!isValid)
				{
					await ProlinkMessageBox.Show(string.Format(ResourceProvider.GetString("SerialNumberRangeWarningMessage"), maxRange), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Information, false);
					return false;
				}
			}
			return true;
		}
	}
}
