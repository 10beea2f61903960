/*
 * Holds a localized screen label: the constructor and OnCultureChanged both set Value to the
 * resource string for the definition's Label.
 */
namespace ProLink.Core.Client
{
    public class BindableScreenLabelDataItem : DataItem
    {      
        public BindableScreenLabelDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
                : base(dataItemDefinition, device, stringProvider)
        {
            Value = stringProvider.GetString(dataItemDefinition.Label);
        }

        public override void OnCultureChanged(string culture)
        {
            Value = _ResourceProvider.GetString(Definition.Label);
        }
    }
}
