using System.Collections.Generic;
using ProLink.Core.UI;

namespace ProLink.Core
{
    /// <summary>
    /// Defines and interface for a print screen item that can be printed. A printable item can
    /// be one of the following type;
    /// - Label: A simple label that contains static text. This value is used as is for printing.
    /// - Value: A value that needs to be printed. The properties "Value" and "Formatter" carryout the responsibilities.
    /// 
    /// Implementers are responsible for implementing the methods "GetPrintableItem" for generating
    /// an instance of a "PrintItem" class.
    /// </summary>
    public interface IPrintScreenItem
    {
        /// <summary>
        /// Name  of the print screen item.
        /// </summary>
        string Name
        {
            get;
            set;
        }

        /// <summary>
        /// A name kept beside Name, which can be changed separately.
        /// </summary>
        string ConstantName
        {
            get;
            set;
        }
        /// <summary>
        /// Property for setting this printable item's value. This property
        /// is used only for "Printable Value" print items. The value is set by containing
        /// print screen.
        /// </summary>
        object Value
        {
            get;
            set;
        }

        /// <summary>
        /// This property represents the device context under which this printable item
        /// will be printed. Device context defines the "Device" and "User" under which printing
        /// will occure.
        /// </summary>
        IDeviceContext Context
        {
            get;
            set;
        }
        /// <summary>
        /// Returns a printable item. The printable item is then used by the print deliever
        /// to print it to an appropriate output device.
        /// </summary>
        /// <see cref="PrintItem"/>
        /// <returns></returns>
        PrintItem GetPrintableItem();

       /// <summary>
       /// A list form of GetPrintableItem, for items that print as more than one entry.
       /// </summary>
       List<PrintItem> GetlistPrintableItem();

       /// <summary>
       /// Whether the item is built at print time rather than from a fixed label.
       /// </summary>
       bool DynamicPrint();
       string Label
       {
           get;set;
       }
       /// <summary>
       /// Lower case name, unlike the other members; keep it as it is because implementers must
       /// match it.
       /// </summary>
       string printValue
       {
           get;set;
       }
    }
}
