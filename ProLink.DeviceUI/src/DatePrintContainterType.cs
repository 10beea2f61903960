/*
 * Adds one entry to the print list. Its value is the device's date string for this item, parsed
 * with Convert.ToDateTime and printed in the current culture's short date form.
 */
using System.Collections.Generic;
using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class DatePrintContainterType : PrintScreenItemBase
    {
        public override List<PrintItem> GetlistPrintableItem()
        {
            base.GetlistPrintableItem();

            var item = new PrintItem();
            item.Name = this.Name;
            item.Label = Context.ResourceProvider.GetString(this.Label);
            string date_val = Context.Device.ReadValue<string>(this.Name);
            item.Value = (Convert.ToDateTime(date_val).ToShortDateString());
            this.ListPrintItem.Add(item);
            return ListPrintItem;
        }
    }
}
