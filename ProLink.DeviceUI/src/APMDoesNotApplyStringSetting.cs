/*
 * Replaces the item's value with the localized NotApplicable_MultiMatrix text and then hands off
 * to the base GetPrintableItem.
 */
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class APMDoesNotApplyStringSetting : PrintScreenItemBase
    {
        public override PrintItem GetPrintableItem()
        {
            string value = Context.Device.ReadValue<string>("DoesNotApply");            
            this.Value = (Context.ResourceProvider.GetString("NotApplicable_MultiMatrix"));
            return base.GetPrintableItem();
        }
    }
}
