using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class is to handle FieldbusTOTTargetMode value to be printed.
    /// </summary>
    public class FieldbusTOTActualModeItem : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            // The value printed is read from the target mode tag, not from an actual mode tag.
            var value = Context.Device.ReadValue<int>("FieldbusTOTTargetMode");
            Value = value;
            return base.GetPrintableItem();
        }
    }
}
