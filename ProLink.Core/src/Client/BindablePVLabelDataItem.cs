/*
 * Sets this item's Value to the localized name of the enumeration entry whose value matches an
 * incoming related value, so the label follows the selected source.
 */
using NLog;
using ProLink.Core.Util;

namespace ProLink.Core.Client
{
    // this class is used to reflect the pv label on the MS and device, for IsFlow it mitches the same pattern as id358
    public class BindablePVLabelDataItem : EnumDataItem
    {
        private Logger log = LogManager.GetCurrentClassLogger();

        public BindablePVLabelDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider) : base(dataItemDefinition, device, stringProvider)
        {
        }

        public override void UpdateRelatedItem(ItemValueResult itemValueResult)
        {
            Guard.ArgumentNotNull(itemValueResult, "itemValueResult");
            foreach (EnumItem eItem in this.Enumeration)
            {
                if (eItem.Value == null || itemValueResult.Value == null)
                {
                    log.Error("Enumeration item value missing");
                    return;
                }
                // TryParse leaves 0 when the value is not an integer. For 251 the text "None" is
                // set on each pass, but a later matching entry overwrites it; with no match,
                // "None" stays.
                int iTempValue = 0;
                int.TryParse(itemValueResult.Value.ToString(), out iTempValue);
                if (iTempValue == 251)
                {
                    Value = _ResourceProvider.GetString("None");
                }
                if (eItem.Value.ToString() == itemValueResult.Value.ToString())
                {
                    Value = _ResourceProvider.GetString(eItem.Name);
                    return;
                }
            }
        }
    }
}
