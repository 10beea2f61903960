namespace ProLink.DeviceUI
{
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;

    /// <summary>
    /// One field of a marine bunker monitor group (MarineBunkerMonitorGroupModel): the device item
    /// its definition names, bound through the widget.
    /// </summary>
    public class MarineBunkerMonitorItemModel
    {
        private readonly IDeviceWidget _Widget;

        public MarineBunkerMonitorItemModel(IDeviceWidget widget, ClientNDDADevice device, ElementDefinition definition)
        {
            _Widget = widget;
            Definition = definition;
        }

        public ElementDefinition Definition { get; }

        /// <summary>
        /// The bound item, set by Update.
        /// </summary>
        public DataItem DataItem { get; private set; }

        /// <summary>
        /// Binds the item the definition names (once).
        /// </summary>
        public void Update()
        {
            if (DataItem == null)
            {
                DataItem = _Widget.GetOrCreateBindableDataItem(Definition.Name);
            }
        }
    }
}
