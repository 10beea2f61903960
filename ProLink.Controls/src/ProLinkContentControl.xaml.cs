/*
 * Hosts a single device control inside the ProLinkContent presenter. ShowControl passes
 * DeviceWidget, ContainerControl, a definition and this control to DeviceControlFactory, then
 * displays the result. ShowFromSnippet first resolves a snippet name to a definition. Both
 * properties should be assigned before either method is called.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Windows;
using System.Windows.Controls;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkContentControl.xaml
    /// </summary>
    public partial class ProLinkContentControl : UserControl
    {
        public IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        public IProLinkContainerControl ContainerControl
        {
            get;
            set;
        }

        public ProLinkContentControl()
        {
            InitializeComponent();
        }

        public void ShowControl(ControlDefinition definition)
        {
            var control = DeviceControlFactory.CreateControl(DeviceWidget, ContainerControl, definition, this);
            // Assigning Content replaces any previously shown control.
            ProLinkContent.Content = control;
        }

        public void ShowFromSnippet(string snippetName)
        {
            // DeviceWidget must be set first, or this throws a NullReferenceException.
            this.ShowControl(DeviceWidget.Context.Device.GetSnippetDefinition(snippetName));
        }
    }
}
