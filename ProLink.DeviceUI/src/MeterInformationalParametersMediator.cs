/*
 * Keeps the single TransmitterInfoDate item in step with the device's separate date items, in both
 * directions. After reads and device value changes, SetDate rebuilds the date from DateDay,
 * DateMonth and DateYear on HART devices, or from DateDay and a packed DateMonthYear on other
 * devices. When the user edits TransmitterInfoDate, the date is split back into those items and
 * they are marked hot for writing. After a write, a failed date part marks TransmitterInfoDate hot
 * again.
 */
using System;
using System.Collections.ObjectModel;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
	public class MeterInformationalParametersMediator : WidgetMediatorBase
	{
		/// <summary>
		/// This one formatter instance handles every conversion between device date fields and
		/// DateTime parts.
		/// </summary>
		private DeviceDateTimeFormatter _deviceDateTimeFormatter = new DeviceDateTimeFormatter();

		public MeterInformationalParametersMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
			: base(name, dataConfiguration, widgetDefinition)
		{
		}

		public override void AfterWriteItems(object source, ResultItemsEventArgs eventArgs)
		{
			base.AfterWriteItems(source, eventArgs);
			// A null event argument or a null result collection leaves every item as it is.
			if (eventArgs != null && eventArgs.ItemResultCollection != null)
			{
				bool isDateError = false;
				KeyedCollection<string, ItemResult> results = (KeyedCollection<string, ItemResult>)eventArgs.ItemResultCollection;
				string[] array = new string[4] { "DateMonth", "DateYear", "DateDay", "DateMonthYear" };
				foreach (string name in array)
				{
					// Any one failing date part is enough, so the loop stops at the first error.
					if (results.Contains(name) && results[name] != null && StatusCode.IsError(new StatusCode(results[name].StatusCode.Code)))
					{
						isDateError = true;
						break;
					}
				}
				DataItem dataItem = _DeviceWidget.GetItem("TransmitterInfoDate");
				// Marking the composite date hot again keeps it pending after the device refused
				// one of its parts.
				if (dataItem != null & isDateError)
				{
					((DataItemBase)dataItem).IsHot = true;
				}
			}
		}

		public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.DeviceValueChanged(sender, eventArgs);
			SetDate();
		}

		public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			base.AfterReadItems(source, eventArgs);
			SetDate();
		}

		public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
		{
			base.UserValueChanged(sender, eventArgs);
			try
			{
				// Edits to any other item are ignored.
				if (((DataItemBase)eventArgs.Item).Name != "TransmitterInfoDate")
				{
					return;
				}
				// An unconvertible value throws here and the empty catch swallows it. TryParse
				// then also rejects values whose text does not parse.
				DateTime startDate = Convert.ToDateTime(((DataItemBase)eventArgs.Item).Value);
				bool isParsable = DateTime.TryParse(((object)((DataItemBase)eventArgs.Item).Value).ToString(), out var date);
				if (!isParsable)
				{
					return;
				}
				// HART keeps day, month and year separately, and the year goes through
				// DownCastYearFormatter as a user value. Other devices take the day plus a single
				// combined month-year value.
				if (this.Device.IsFeatureEnabled("IsHart"))
				{
					DataItem dayHotItem = _DeviceWidget.GetItem("DateDay");
					if (dayHotItem != null)
					{
						((DataItemBase)dayHotItem).SetValue((object)startDate.Day);
						((DataItemBase)dayHotItem).IsHot = true;
					}
					DataItem monthHotItem = _DeviceWidget.GetItem("DateMonth");
					if (monthHotItem != null)
					{
						((DataItemBase)monthHotItem).SetValue((object)startDate.Month);
						((DataItemBase)monthHotItem).IsHot = true;
					}
					DataItem yearHotItem = _DeviceWidget.GetItem("DateYear");
					if (yearHotItem != null)
					{
						yearHotItem.SetUserValue((object)_deviceDateTimeFormatter.DownCastYearFormatter(startDate.Year));
						((DataItemBase)yearHotItem).IsHot = true;
					}
				}
				else
				{
					DataItem dayHotItem2 = _DeviceWidget.GetItem("DateDay");
					if (dayHotItem2 != null)
					{
						((DataItemBase)dayHotItem2).SetValue((object)startDate.Day);
						((DataItemBase)dayHotItem2).IsHot = true;
					}
					DataItem monthYearHotItem = _DeviceWidget.GetItem("DateMonthYear");
					if (monthYearHotItem != null)
					{
						((DataItemBase)monthYearHotItem).SetValue((object)_deviceDateTimeFormatter.DownCastMonthYearFormatter(startDate));
						((DataItemBase)monthYearHotItem).IsHot = true;
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Defaults on HART are 1/1/1900 when parts are missing. On HART, a null
		/// TransmitterInfoDate item throws here; an impossible day/month combination is not set.
		/// </summary>
		public void SetDate()
		{
			DataItem dataItem = _DeviceWidget.GetItem("TransmitterInfoDate");
			if (this.Device.IsFeatureEnabled("IsHart"))
			{
				int day = 1;
				int month = 1;
				int year = 1900;
				DataItem dataItem2 = _DeviceWidget.GetItem("DateDay");
				if (dataItem2 != null && ((DataItemBase)dataItem2).Value != null)
				{
					day = _deviceDateTimeFormatter.DayFormatter(_DeviceWidget.GetValue("DateDay"));
				}
				DataItem dataItem3 = _DeviceWidget.GetItem("DateMonth");
				DataItem dataItem4 = _DeviceWidget.GetItem("DateYear");
				if (dataItem3 != null && ((DataItemBase)dataItem3).Value != null)
				{
					month = _deviceDateTimeFormatter.MonthFormatter(((DataItemBase)dataItem3).Value);
				}
				if (dataItem4 != null && ((DataItemBase)dataItem4).Value != null)
				{
					year = _deviceDateTimeFormatter.YearFormatter(((DataItemBase)dataItem4).Value);
				}
				// month <= 12 is tested before DaysInMonth, so an out-of-range month never reaches
				// that call, which would throw.
				if (month > 0 && day > 0 && month <= 12 && day <= DateTime.DaysInMonth(year, month))
				{
					((DataItemBase)dataItem).SetValue((object)new DateTime(year, month, day));
				}
				return;
			}
			// -1 marks a part whose item is missing or has no value.
			int day2 = -1;
			DataItem dataItem5 = _DeviceWidget.GetItem("DateDay");
			if (dataItem5 != null && ((DataItemBase)dataItem5).Value != null)
			{
				day2 = Convert.ToInt32(((DataItemBase)dataItem5).Value);
			}
			int month2 = -1;
			int year2 = -1;
			DataItem dataItem6 = _DeviceWidget.GetItem("DateMonthYear");
			if (dataItem6 != null && ((DataItemBase)dataItem6).Value != null)
			{
				int monthYear = Convert.ToInt32(((DataItemBase)dataItem6).Value);
				// The high byte holds the month and the low byte holds years after 1900. For
				// example, 0x0314 gives month 3 and year 1900 + 20.
				month2 = (monthYear & 0xFF00) >> 8;
				year2 = 1900 + (monthYear & 0xFF);
			}
			// A month or day of 0 is treated as 1, so an unset part still yields a date.
			if (month2 == 0)
			{
				month2 = 1;
			}
			if (day2 == 0)
			{
				day2 = 1;
			}
			// Any part still at -1 means an item was missing, and a month or day out of range is
			// impossible, so the date is left untouched.
			if (month2 > 0 && year2 > 0 && day2 > 0 && month2 <= 12 && day2 <= DateTime.DaysInMonth(year2, month2))
			{
				_DeviceWidget.SetValue("TransmitterInfoDate", (object)new DateTime(year2, month2, day2));
			}
		}
	}
}
