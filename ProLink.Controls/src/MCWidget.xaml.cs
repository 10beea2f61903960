using System;
using System.Diagnostics;

using System.Windows;
using System.Windows.Controls;
using ProLink.MessageBox;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.Controls
{
	/// <summary>Represents an NDDAChannel widget embedded in some other control.</summary>
    public partial class MCWidget : ProLinkWidgetControl, ILocalizable
    {
		public MCWidget()
		{
			InitializeComponent();
            // Bindings in the XAML resolve against this control.
            DataContext = this;
		}

        public WidgetDefinition WidgetDefinition
        {
            get { return Definition as WidgetDefinition; }
            set { Definition = value; }
        }

        private void BuildLayout()
        {
            // We can't build the layout until the device is fully configured.  But it is configured
            // in the Initialize function, so it can't be done in the constructor.
            if(WidgetDefinition != null)
            {
                // Process the LayoutDefinition (up to the viewer to decide what to do with it)
                LayoutDefinition layout = WidgetDefinition.GetElement("Layout") as LayoutDefinition;
                if(layout != null)
                {
					// Replaces any earlier content. Without a Layout element the content is left
					// as it was.
					UIElement uiElement = DeviceControlFactory.CreateControl(DeviceWidget, this, layout, this);
					WidgetGroupInner.Content = uiElement;
                }
            }
        }

        /// <summary>
        /// BuildLayout must follow DeviceWidget.Initialize, which configures the device. Refresh
        /// and subscription start only after the layout content is set.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            DeviceWidget.Initialize();
            BuildLayout();
            DeviceWidget.RefreshAsync();
            DeviceWidget.Subscribe();
        }

        /// <summary>
        /// Clearing WidgetDefinition also clears Definition, so a repeated Dispose does not dispose
        /// it twice. Base cleanup runs last.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if(isDisposable)
            {
                if(WidgetDefinition != null)
                {
                    WidgetDefinition.Dispose();
                    WidgetDefinition = null;
                }
                if (Context != null)
                {
                    Context.ResourceProvider = null;
                }
            }
            base.Dispose(isDisposable);
        }
	}
}
