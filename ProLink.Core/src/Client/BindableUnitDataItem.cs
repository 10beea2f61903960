namespace ProLink.Core.Client
{
    public class BindableUnitDataItem : DataItem
    {
        /// <summary>
        /// This is the public constructor for BindableUnitDataItem.
        /// </summary>
        /// <param name="dataItemDefinition"> DataItemDefinition Value.</param>
        /// <param name="device"> Device Value.</param>
        /// <param name="stringProvider"> IResourceProvider Value.</param>
        public BindableUnitDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {
        }

        /// <summary>
        /// A null value shows as empty text instead of whatever the base class would produce.
        /// </summary>
        public override string GetFormatedText()
        {
            if (Value == null)
                return string.Empty;
            return base.GetFormatedText();
        }

        /// <summary>
        /// Base cleanup runs only for explicit disposal, not from a finalizer.
        /// </summary>
        protected override void Dispose(bool isDisposing)
        {
            if (isDisposing)
            {
                base.Dispose(isDisposing);
            }
        }
    }
}
