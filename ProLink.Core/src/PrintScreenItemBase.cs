using System.Collections.Generic;
using NLog;
using ProLink.Core.UI;

namespace ProLink.Core
{
    /// <summary>
    /// Base for items on the print screen. Subclasses override the virtual methods to supply their
    /// own values and lists.
    /// </summary>
    public class PrintScreenItemBase:IPrintScreenItem
    {
        #region Variable Definition

        public readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// canPrint starts false, so DynamicPrint reports false until a caller or subclass sets it.
        /// </summary>
        public bool canPrint;

        #endregion
        #region Properties

        public string Name { get; set; }
        public string Label { get; set; }
        public string ConstantName { get; set; } 
        public object Value { get; set; }
        public List<PrintItem> ListPrintItem { get; set; }
        //Current device context, to get the unit of measurements
        public IDeviceContext Context { get; set; }
        //Current item value
        public string printValue { get; set; }

        #endregion

        public virtual bool DynamicPrint()
        {
            return canPrint;
        }

        /// <summary>
        /// virtual method which return singe printable item
        /// </summary>
        /// <returns></returns>
        public virtual PrintItem GetPrintableItem()
        {
            // Value is printed through its own ToString, so its formatting follows the value's
            // type. A null Value gives a null print value.
            PrintItem item = new PrintItem
                             {
                Name = Name,
                Label = Label,
                Value = Value != null ? Value.ToString() : null
            };

            return item;
        }

        /// <summary>
        /// virtual method which returns list of  printable items
        /// </summary>
        /// <returns></returns>
        public virtual List<PrintItem> GetlistPrintableItem()
        {
           
           // Every call replaces ListPrintItem with a new empty list, so anything stored there
           // earlier is dropped.
           ListPrintItem= new List<PrintItem>();
           return ListPrintItem;
        }
    }

}
