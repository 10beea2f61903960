/*
 * Sets a constant value from the definition once. String-typed values are treated as resource keys
 * and localized, and any other type is stored as given.
 */
namespace ProLink.Core.Client
{
    public class BindableStaticDataItem : DataItem
    {
        public BindableStaticDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider) : base(dataItemDefinition, device, stringProvider)
        {
            if (dataItemDefinition.DataType == "String")
            {
                Value = _ResourceProvider.GetString(dataItemDefinition.Value);
            }
            else
            {
                Value = dataItemDefinition.Value;
            }
        }
    }
}
