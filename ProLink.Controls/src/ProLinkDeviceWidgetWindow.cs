using System;
using System.Windows;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.UI;
using Unity;

namespace ProLink.Controls
{
    /// <summary>
    /// The popup window of a device widget: setting WidgetDefinition (after Context) builds the
    /// widget through DeviceControlFactory and shows it; closing the window takes the widget off the
    /// context and disposes it.
    /// </summary>
    public class ProLinkDeviceWidgetWindow : ProLinkWindow
    {
        private readonly IEventAggregator _EventAggregator;
        private WidgetDefinition _WidgetDefinition;

        public ProLinkDeviceWidgetWindow(IUnityContainer container, IEventAggregator eventAggregator) : base(container)
        {
            _EventAggregator = eventAggregator;
            Closed += ProLinkDeviceWidgetWindow_Closed;
        }

        public IDeviceContext Context { get; set; }

        public WidgetDefinition WidgetDefinition
        {
            get { return _WidgetDefinition; }
            set
            {
                _WidgetDefinition = value;
                if (value != null)
                    Content = DeviceControlFactory.CreateWidget(_Container, _EventAggregator, Context, null, value, this);
            }
        }

        private void ProLinkDeviceWidgetWindow_Closed(object sender, EventArgs e)
        {
            IWidget widget = Content as IWidget;
            if (widget != null && Context != null)
                Context.RemoveUIWidget(widget);
            IDisposable disposable = Content as IDisposable;
            if (disposable != null)
                disposable.Dispose();
        }
    }
}
