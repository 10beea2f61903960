/*
 * Shows a localized fixed label as the item's value. The constructor looks up the definition's
 * Label in the resource provider, and a LanguageChanged handler repeats that lookup so the text
 * follows the current language.
 */
namespace ProLink.Core.Client
{
    public class BindableFixedUnitDataItem : DataItem
    {
        private readonly IResourceProvider _ResourceProvider;

        public BindableFixedUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider) : base(dataItemDefinition, device, stringProvider)
        {
            Value = stringProvider.GetString(dataItemDefinition.Label);
            _ResourceProvider = stringProvider;
            _ResourceProvider.LanguageChanged += stringProvider_LanguageChanged;
        }

        void stringProvider_LanguageChanged(string culture)
        {
            Value = _ResourceProvider.GetString(Definition.Label);
        }

        public override string GetFormatedText()
        {
            return _ResourceProvider.GetString(Definition.Label);
        }

        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                // This removes the handler added in the constructor; without it the provider would
                // still hold a delegate into the disposed item.
                _ResourceProvider.LanguageChanged -= stringProvider_LanguageChanged;
            }

            base.Dispose(isDisposing);
        }
    }
}
