/*
 * Shows a device operation as a button with a localized label taken from its definition, and
 * clicking it runs the operation named by that definition through the device widget. Initialize
 * makes the control its own data context and builds the label and a hyperlink tagged with the
 * definition's name. Applying the template and changing culture both rebuild that hyperlink.
 * Button clicks are passed to the hyperlink's click handler.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;

namespace ProLink.Controls
{
    public class ProLinkHyperLinkButton : Button, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable
    {
        private bool _Enabled;
        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }

       /// <summary>
       /// Registers the Label dependency property and points the default style key at this type, so
       /// a theme style keyed on ProLinkHyperLinkButton supplies the template.
       /// </summary>
       static ProLinkHyperLinkButton()
        {
            LabelProperty = DependencyProperty.Register(
                "Label",
                typeof(string),
                typeof(ProLinkHyperLinkButton),
                new UIPropertyMetadata());

            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(ProLinkHyperLinkButton),
                new FrameworkPropertyMetadata(typeof(ProLinkHyperLinkButton)));
        }

       public IDeviceWidget DeviceWidget { get; set; }

       public static readonly DependencyProperty LabelProperty;
       public string Label
       {
           get { return (string)GetValue(LabelProperty); }
           set { SetValue(LabelProperty, value); }
       }

       public IDeviceContext Context { get; set; }

       public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                _Enabled = value;
                // IsEnabled is set directly, not through the dispatcher, so this setter must run
                // on the UI thread.
                this.IsEnabled = value;
            }
        }

        public bool Visible { get; set; }

        public void Initialize()
        {
            // As its own DataContext the control lets template bindings reach Label and its other
            // properties.
            this.DataContext = this;
            ApplyLabels();
        }

        private void ApplyLabels()
        {
            // Content and Label get the same localized string.
            Content = DeviceWidget.ResourceProvider.GetString(this.Definition.Label);
            Label = DeviceWidget.ResourceProvider.GetString(this.Definition.Label);
            hypLink = new Hyperlink();
            hypLink.Inlines.Add(new Run(Label));
            hypLink.Tag = this.Definition.Name;
            hypLink.Click += new RoutedEventHandler(hypLink_Click);
        }


        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            hypLink = new Hyperlink();
            hypLink.Inlines.Add(new Run(Label));
            // This reads Definition, so Definition must be set before the template is applied.
            hypLink.Tag = this.Definition.Name;
            hypLink.Click += new RoutedEventHandler(hypLink_Click);
        }

        protected override void OnClick()
        {
            base.OnClick();
            // hypLink is null only until ApplyLabels or OnApplyTemplate has run; until then a
            // click does nothing beyond the base behaviour.
            if (hypLink != null)
            {
                hypLink_Click(hypLink, new RoutedEventArgs(Hyperlink.ClickEvent, hypLink));
            }
        }

        public bool HideorShowVisibility { get; set; }

       private Hyperlink hypLink;

       private void hypLink_Click(object sender, RoutedEventArgs e)
       {
           // The tag holds Definition.Name, which is the operation name passed to
           // ExecuteOperation; a null tag skips the call.
           if (hypLink.Tag != null) {
               DeviceWidget.ExecuteOperation(hypLink.Tag.ToString());
           }
       }

       public ControlDefinition Definition { get; set; }

        public void Close()
        {
            // Removes the widget from the device but, unlike Dispose, keeps this control's
            // references.
            Context.Device.RemoveControl(this.DeviceWidget);
        }

        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Only clears the references this control holds.
        /// </summary>
        protected virtual void Dispose(bool isDisposable) {
            if (isDisposable) {
                DeviceWidget = null; 
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
        }
    }
   }
}
