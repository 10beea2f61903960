using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle UniversalRevision value to be printed.
    /// </summary>
    public class PelvatoUniversalRevision : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // The value is read as an int and handed to the base class unchanged.
            var value = Context.Device.ReadValue<int>("UniversalRevision");            
            Value = value;
            return base.GetPrintableItem();
        }
    }
}
