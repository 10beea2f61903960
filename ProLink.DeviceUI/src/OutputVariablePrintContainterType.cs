/*
 * Builds extra print rows for an output variable after the base call. The first row holds the
 * localized label of the enumeration entry that matches the device's short reading. When that
 * entry's own data item has a unit, a second row holds the unit. Rows are appended to the
 * inherited ListPrintItem, which is then returned.
 */
using ProLink.Core;
using System.Collections.Generic;

namespace ProLink.DeviceUI
{
    public class OutputVariablePrintContainterType : PrintScreenItemBase
    {
        public override List<PrintItem> GetlistPrintableItem()
        {
            base.GetlistPrintableItem();
            PrintItem printItemOuput = new PrintItem();
            printItemOuput.Name = base.Name;
            printItemOuput.Label = base.Context.ResourceProvider.GetString(base.Label);
            short outputValue = base.Context.Device.ReadValue<short>(base.Name);
            DataItemDefinition definition = base.Context.Device.GetDataItemDefinition(base.Name);
            // The enumeration is found through the data item's EnumElement. If no entry matches
            // the reading, no rows are added.
            EnumItemDefinition itemDefinition = ((Device)base.Context.Device).NDDADeviceConfiguration.GetEnumeration(definition.EnumElement.Value).GetItemMatchingValue(outputValue);

            if(itemDefinition!=null)
            {
                printItemOuput.Value = base.Context.ResourceProvider.GetString(itemDefinition.Label);
                base.ListPrintItem.Add(printItemOuput);
                // The matching entry's Name is itself looked up as a data item to find its unit.
                DataItemDefinition dataDefinition = base.Context.Device.GetDataItemDefinition(itemDefinition.Name);

                if (dataDefinition.Unit != null)
                {
                    string Unit = base.Context.Device.GetPrintItemUnit(itemDefinition.Name);
                    printItemOuput = new PrintItem();
                    printItemOuput.Name = itemDefinition.Name;
                    // The label joins the entry label with the localized text of the Unit key,
                    // e.g. "<entry label> <Unit text>".
                    printItemOuput.Label = base.Context.ResourceProvider.GetString(itemDefinition.Label) + " " + base.Context.ResourceProvider.GetString("Unit");
                    printItemOuput.Value = base.Context.ResourceProvider.GetString(Unit);
                    base.ListPrintItem.Add(printItemOuput);
                }
                    
               
            }

            return ListPrintItem;

        }


    }
}
