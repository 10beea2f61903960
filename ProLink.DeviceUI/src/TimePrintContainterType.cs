/*
 * Adds one entry to the print list with this item's localized label. Its value is the device's
 * date string for this item, parsed with Convert.ToDateTime and shown in the current culture's
 * long time form.
 */
using System.Collections.Generic;
using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class TimePrintContainterType : PrintScreenItemBase
    {
        public override List<PrintItem> GetlistPrintableItem()
        {
            base.GetlistPrintableItem();

            var item = new PrintItem();
            item.Name = this.Name;
            item.Label = Context.ResourceProvider.GetString(this.Label);
            string date_val = Context.Device.ReadValue<string>(this.Name);
            item.Value = (Convert.ToDateTime(date_val).ToLongTimeString());
            this.ListPrintItem.Add(item);
            return ListPrintItem;


        }
    }
}
