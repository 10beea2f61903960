/*
 * Builds a group box whose content is a vertical stack panel filled through the control factory.
 * Initialize needs Definition and DeviceWidget set first, because the header text comes from the
 * widget's resource provider and the children come from the definition. The Enabled and Visible
 * wrappers go through the dispatcher, so other threads can toggle the box. The header is either
 * plain text or a horizontal panel holding an image and text, and OnCultureChanged handles each
 * form when it relabels. Dispose disposes the listed controls and drops every reference.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;
using ProLink.Core.UI;
using Unity;

namespace ProLink.Controls
{
    /// <summary>
    /// Group box of a GroupBoxLayoutDefinition: its header is the definition's localized label, and it stacks
    /// the controls built from the definition's children (ControlList holds them in that order). The wizard
    /// operations mark a finished step with an image beside the header (AttachImageWithHeader).
    /// </summary>
    public class ProLinkGroupBoxLayout : GroupBox, IProLinkControl, IDisposable, IProLinkContainerControl, IProLinkControlEx, ILocalizable
    {
        private readonly StackPanel _Panel = new StackPanel();

        public ProLinkGroupBoxLayout()
        {
            ControlList = new ProLinkControlCollection();
            Content = _Panel;
        }

        public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public ControlDefinition Definition { get; set; }

        public Core.Client.IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool HideorShowVisibility { get; set; }

        public ProLinkControlCollection ControlList { get; set; }

        public bool Enabled
        {
            // Dispatcher.Invoke runs synchronously on the UI thread, so the getter returns the
            // current value even when called from a worker thread.
            get { return Dispatcher.Invoke(() => IsEnabled); }
            set { Dispatcher.Invoke(() => IsEnabled = value); }
        }

        public bool Visible
        {
            get { return Dispatcher.Invoke(() => Visibility == Visibility.Visible); }
            set { Dispatcher.Invoke(() => Visibility = value ? Visibility.Visible : Visibility.Collapsed); }
        }

        public void Initialize()
        {
            Header = HeaderText();
            // A width of zero or less keeps the automatic sizing.
            if (Definition.Width > 0)
            {
                Width = Definition.Width;
            }

            foreach (ControlDefinition controlDefinition in Definition.Children.OfType<ControlDefinition>())
            {
                AddControl(controlDefinition);
            }
        }

        /// <summary>
        /// Shows the image (a path in the ConfigFiles resources, e.g. "Images/Green_Checkmark.png") before
        /// the header text.
        /// </summary>
        public void AttachImageWithHeader(string imagePath)
        {
            Dispatcher.Invoke(() =>
            {
                // The header becomes a panel holding the image and then the text; OnCultureChanged
                // relies on the text block being the second child.
                var header = new StackPanel { Orientation = Orientation.Horizontal };
                header.Children.Add(new Image
                {
                    Width = 16,
                    Height = 16,
                    Margin = new Thickness(0, 0, 4, 0),
                    Source = new BitmapImage(new Uri("pack://application:,,,/ConfigFiles;component/" + imagePath.TrimStart('/')))
                });
                header.Children.Add(new TextBlock { Text = HeaderText() });
                Header = header;
            });
        }

        public void AddControl(ControlDefinition controlDefinition)
        {
            UIElement control = DeviceControlFactory.CreateControl(DeviceWidget, this, controlDefinition, this);
            if (control != null)
            {
                // A hidden control is still added, but collapsed, so it takes no space while
                // staying in the panel.
                if (!controlDefinition.Visible)
                {
                    control.Visibility = Visibility.Collapsed;
                }

                _Panel.Children.Add(control);
            }
        }

        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
            AddControl(controlDefinition);
        }

        public void RemoveControl(string name)
        {
            if (ControlList.Contains(name))
            {
                // The control is taken out of the panel before it leaves the list, while its
                // reference can still be found by name.
                _Panel.Children.Remove(ControlList[name] as UIElement);
                ControlList.Remove(name);
            }
        }

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        public void OnCultureChanged(string culture)
        {
            if (Header is StackPanel header)
            {
                ((TextBlock)header.Children[1]).Text = HeaderText();
            }
            else
            {
                Header = HeaderText();
            }
        }

        private string HeaderText()
        {
            return DeviceWidget.ResourceProvider.GetString(Definition.Label);
        }

        public void Dispose()
        {
            // ToList copies the collection first, so the loop does not enumerate the live
            // collection while controls are disposed.
            foreach (IProLinkControl control in ControlList.ToList())
            {
                control.Dispose();
            }

            ControlList.Clear();
            _Panel.Children.Clear();
            DeviceWidget = null;
            Context = null;
            Definition = null;
            Container = null;
            EventAggregator = null;
        }
    }
}
