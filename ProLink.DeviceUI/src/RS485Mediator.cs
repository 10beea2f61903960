/*
 * Adjusts the RS485 settings widget after each read. It removes the HART choice from the protocol
 * list on devices named 1500 or 2500. It hides the protocol option with value 1 for device type
 * code 37, or for codes 36 and 361 when the output option board reads 5. It then enables or
 * disables RS485StopBitsSetting from the protocol value and the printer type code. All of this
 * runs in AfterReadItems after the base class, so the protocol item's Value holds what was just
 * read.
 */
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Linq;
using ProLink.Core.Configuration;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// A Mediator class that handles RS485 settings
	/// </summary>
	/// <seealso cref="WidgetMediatorBase" />
	public class RS485Mediator : WidgetMediatorBase
	{
		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="RS485Mediator"/> class.
		/// </summary>
		/// <param name="name">The name.</param>
		/// <param name="dataConfiguration">The data configuration.</param>
		/// <param name="widgetDefinition">The widget definition.</param>
		public RS485Mediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

		#endregion

		#region Public Methods
        /// <summary>
        /// OutputOptionBoard value that, with device type code 36 or 361, causes protocol option 1
        /// to be hidden.
        /// </summary>
        private const int CONFIG_IO = 5;
        private const int PRINTER_TYPE_FDW = 4;
        /// <summary>
        /// PRINTER is compared with the protocol setting's value and PRINTER_TYPE_FDW with
        /// PrinterTypeCode; both equal 4 but they test different items.
        /// </summary>
        private const int PRINTER = 4;
        private readonly string RS485PROTOCOL = "RS485ProtocolSetting";
        private readonly string HART = "HART";
       

        /// <summary>
        /// Afters the items are read.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="eventArgs">The <see cref="ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
		{
			// The base read runs first so the widget items hold fresh values before they are
			// inspected.
			base.AfterReadItems(source, eventArgs);
            EnumDataItem rs485ProtocolSetting = _DeviceWidget.GetItem(RS485PROTOCOL) as EnumDataItem;
            EnumItem HART_EnumItem = rs485ProtocolSetting.GetEnumItem(HART);
            if (Device.DeviceName.Equals("1500") || Device.DeviceName.Equals("2500"))
            {
                // HART is removed only while it is still in the enumeration, so later reads do not
                // try to remove it again.
                if (rs485ProtocolSetting.Enumeration.Contains(HART_EnumItem))
                {
                    rs485ProtocolSetting.RemoveEnumItem(HART_EnumItem);
                }
            }
            int deviceType = Device.Identity.DeviceTypeCode;
            int outputOptionBoard = Device.ReadValue<int>(ItemIdentifierNames.OutputOptionBoard);
            // The -1 start is replaced at once by the item's current value, which the stop-bits
            // check uses below.
            object readRS485ProtocolSetting_Value = -1;
            DataItem rS485ProtocolSetting = _DeviceWidget.GetItem(RS485PROTOCOL);
            readRS485ProtocolSetting_Value = rS485ProtocolSetting.Value;
            if (deviceType == 37
                || ((deviceType == 36 || deviceType == 361)
                && outputOptionBoard == CONFIG_IO))
            {
                // Only the first option whose value converts to 1 is hidden, and the loop stops
                // there; the option stays in the list with Visible set to false.
                foreach (EnumItem enumItem in (rS485ProtocolSetting as EnumDataItem).Enumeration)
                {
                    if (Convert.ToInt32(enumItem.Value) == 1)
                    {
                        enumItem.Visible = false;
                        break;
                    }
                }

            }
            object printerTypeCodeValue = null;

            // The stop-bits rule applies only when the widget has PrinterTypeCode, the device read
            // returns a good status, and both values are non-null.
            if (_DeviceWidget.IsItemExists("PrinterTypeCode")
                && StatusCode.IsGood(Device.Read("PrinterTypeCode", out printerTypeCodeValue))
                && printerTypeCodeValue != null
                && readRS485ProtocolSetting_Value != null)
            {
                // Stop bits stay enabled unless both the protocol value and the printer type code
                // are 4; for example, protocol 4 with printer type 2 gives true.
                bool enable = Convert.ToInt32(readRS485ProtocolSetting_Value) != PRINTER
                                || (Convert.ToInt32(printerTypeCodeValue) != PRINTER_TYPE_FDW);
                _DeviceWidget.EnableOrDisableItems(enable, "RS485StopBitsSetting");
            }
        }
        #endregion
    }
}
