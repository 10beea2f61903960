using System.Collections.Generic;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is used to print a item on a print call
    /// in the the below ContainterType and UnitLabel are dataItemDefintion in namd file so we need to print SelectedValue of ContainterType
    /// and also the measurement Unit Eg: for mA Measurement Unit is mA
    /// </summary>
    public class ProfibusscreenPrintContainterType : PrintScreenItemBase
    {
        /// <summary>
        /// This method is used to get list of Item which the derived class wants to print
        /// derived classes can override this method print more than one item
        /// </summary>
        /// <returns>ListOfPrintItem</returns>
        public override List<PrintItem> GetlistPrintableItem()
        {
            // Called for its effect on ListPrintItem only; its return value is not used, and the
            // items below are appended to that same list.
            base.GetlistPrintableItem();
            PrintItem printItem = new PrintItem();

            printItem.Name = base.Name;
            printItem.Label = Context.ResourceProvider.GetString(Label);
            //Read the value of the item whose Name is set in base.Name e.g ContainerType
            var readvalue = Context.Device.ReadValue<short>(base.Name);
            //Get the Definition of the item whose Name is set in base.Name e.g ContainerType
            var dataItemDefintion = Context.Device.GetDataItemDefinition(base.Name);
            // If the definition, the enumeration or the matching entry is missing, nothing is
            // added and the list is returned without this item.
            if (dataItemDefintion != null)
            {
                //get the enumDefintion for the enum which is assigned for the DataItemDefintion
                var enumDefintion = ((Core.Device)Context.Device).NDDADeviceConfiguration.GetEnumeration(dataItemDefintion.EnumElement.Value);
                if (enumDefintion != null)
                {
                    //Get Enum Defintion matching with the Value of the ContainerType item
                    var itemEnumDefinition = enumDefintion.GetItemMatchingValue(readvalue);
                    if (itemEnumDefinition != null)
                    {
                        printItem.Value = Context.ResourceProvider.GetString(itemEnumDefinition.Label);
                        // The selected entry is added first so that its unit row, if any, follows
                        // it directly in the printout.
                        base.ListPrintItem.Add(printItem);
                        //if ho unit is there there ie print item Name = "Unitlabel for HO"
                        var unitDefinition = Context.Device.GetDataItemDefinition(itemEnumDefinition.Name);
                        if (unitDefinition != null && unitDefinition.Unit != null)
                        {
                            // The unit row is keyed by the selected entry's name, not by
                            // base.Name, so each option prints its own unit.
                            string MeasurementUnit = Context.Device.GetPrintItemUnit(itemEnumDefinition.Name);
                            printItem = new PrintItem();
                            printItem.Name = itemEnumDefinition.Name;
                            printItem.Label = Context.ResourceProvider.GetString("PVUnit");
                            printItem.Value = Context.ResourceProvider.GetString(MeasurementUnit);
                            base.ListPrintItem.Add(printItem);
                        }
                    }
                }
            }
            // This is the same list held by the base class, so callers see the added items through
            // both.
            return base.ListPrintItem;
        }
    }
}
