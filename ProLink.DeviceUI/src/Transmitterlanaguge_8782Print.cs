using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is used to print Language selection on a custome message basis on print call
    /// </summary>
    public class Transmitterlanaguge_8782Print : PrintScreenItemBase
    {
        /// <summary>
        /// This method is used to get list of Item which the derived class wants to print
        /// derived classes can override this method print more than one item
        /// </summary>
        /// <returns>ListOfPrintItem</returns>
        public override PrintItem GetPrintableItem()
        {
            // The value is fixed at 0 for every print call, whatever the device reports.
            Value = 0;
            return base.GetPrintableItem();
        }
    }
}
