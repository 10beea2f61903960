using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle FieldbusAOTargetMode value to be printed.
    /// </summary>
    public class FieldbusAOAActualModeItem : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // The value printed is read from the target mode tag, not from an actual mode tag.
            var value = Context.Device.ReadValue<int>("FieldbusAOTargetMode");            
            Value = value;
            return base.GetPrintableItem();
        }
    }
}
