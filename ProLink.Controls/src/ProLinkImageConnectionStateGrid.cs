/*
 * A WPF grid that shows a device connection state picked by name from its image connection state
 * definition. Initialize sizes the grid and applies the default state. SetStatus moves onto the UI
 * thread, then looks up the named state and publishes its localized label, a communication-lost
 * message and the disconnected overlay visibility through dependency properties. The grid is its
 * own DataContext, so XAML bindings read these properties. Close detaches the widget from the
 * device, and Dispose drops references and disposes the definition.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using System.Windows.Threading;
using ProLink.Core.Client;
namespace ProLink.Controls
{
    public class ProLinkImageConnectionStateGrid : Grid, IProLinkStatusControl
    {   
        public static readonly DependencyProperty LocalizedTextProperty = DependencyProperty.Register("LocalizedText", typeof(string), typeof(ProLinkImageConnectionStateGrid),new UIPropertyMetadata());
        /// <summary>
        /// Defaults to Collapsed, so the disconnected overlay stays hidden until SetStatus receives
        /// "DeviceNotConnected".
        /// </summary>
        public static readonly DependencyProperty DisConnectedVisibilityProperty = DependencyProperty.Register("DisConnectedVisibility", typeof(Visibility), typeof(ProLinkImageConnectionStateGrid), new UIPropertyMetadata(Visibility.Collapsed));
        public static readonly DependencyProperty DisConnectedTextProperty = DependencyProperty.Register("DisConnectedText", typeof(string), typeof(ProLinkImageConnectionStateGrid), new UIPropertyMetadata());
        public static readonly DependencyProperty CurrentStateDefinitionProperty = DependencyProperty.Register("CurrentStateDefinition", typeof(ImageStateInfoDefinition), typeof(ProLinkImageConnectionStateGrid), new UIPropertyMetadata());
        public ControlDefinition Definition { get; set; }
        public IDeviceWidget DeviceWidget { get; set; }
        public IDeviceContext Context { get; set; }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }

        public bool HideorShowVisibility { get; set; }
        public string GetStatus()
        {
            return string.Empty;
        }

        public string LocalizedText
        {
            get { return (string)GetValue(LocalizedTextProperty); }
            set { SetValue(LocalizedTextProperty, value); }
        }
        public Visibility DisConnectedVisibility
        {
            get {return (Visibility)GetValue(DisConnectedVisibilityProperty);}
            set {SetValue(DisConnectedVisibilityProperty, value);}
        }
        public string DisConnectedText
        {
            get { return (string)GetValue(DisConnectedTextProperty); }
            set { SetValue(DisConnectedTextProperty, value); }
        }

        
        public ImageStateInfoDefinition CurrentStateDefinition
        {
            get { return (ImageStateInfoDefinition)GetValue(CurrentStateDefinitionProperty); }
            set { SetValue(CurrentStateDefinitionProperty, value); }
        }

        public void Initialize()
        {
            var imageConnectionStateDefinition = Definition as ImageConnectionStateDefinition;
            if (imageConnectionStateDefinition != null)
            {
                // A Height of -1 leaves the grid's height to layout; any other value gives a fixed
                // height of 32 device-independent units.
                if (imageConnectionStateDefinition.Height != -1)
                {
                    Height = 32;
                }
                // The default state goes through SetStatus, so it follows the same lookup and
                // thread rules as later updates.
                if (!string.IsNullOrEmpty(imageConnectionStateDefinition.DefaultState))
                {
                    SetStatus(imageConnectionStateDefinition.DefaultState);
                }
            }
        }

        /// <summary>
        /// Lets SetStatus pass itself to Dispatcher.Invoke when it is called off the UI thread.
        /// </summary>
        public delegate void SetStatusDelegate(string state);
        public void SetStatus(string state)
        {
            // Dependency properties may only be set on the dispatcher's thread.
            if (Dispatcher.CheckAccess() == true)
            {
                var imageConnectionStateDefinition = Definition as ImageConnectionStateDefinition;
                if (imageConnectionStateDefinition != null)
                {
                    // An unknown state name leaves the previous state and texts unchanged.
                    if (imageConnectionStateDefinition.ContainsElement(state))
                    {
                        CurrentStateDefinition = Definition.GetElement(state) as ImageStateInfoDefinition;
                        if (CurrentStateDefinition != null)
                        {
                            // Context and its ResourceProvider must be set before a known state is
                            // applied, or this line throws.
                            LocalizedText = Context.ResourceProvider.GetString(CurrentStateDefinition.Label);
                            DisConnectedVisibility = Visibility.Collapsed;
                            DisConnectedText = Context.ResourceProvider.GetString("CommunicationLost");
                            // Rebinding to itself makes XAML bindings resolve against
                            // LocalizedText, DisConnectedText and CurrentStateDefinition.
                            this.DataContext = this;
                        }
                    }
                    // This check runs after the lookup, whether or not the name was found. If the
                    // definition has a "DeviceNotConnected" element, the overlay is first
                    // collapsed above and then made visible here.
                    if (state == "DeviceNotConnected")
                    {
                        DisConnectedVisibility = Visibility.Visible;
                    }
                }
            }
            else
            {
                // Invoke blocks the calling thread until the UI thread has finished SetStatus.
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetStatusDelegate(SetStatus), state);
            }
        }

        public void Close()
        {
            // Needs a non-null Context, so call it before Dispose clears that reference.
            Context.Device.RemoveControl(DeviceWidget);
        }
             
        public void OnCultureChanged(string culture)
        {

        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable) // clean up here
            {
                CurrentStateDefinition = null;
                DeviceWidget = null;
                Context = null;
                // The definition is disposed along with the control, so it must not be shared with
                // another live control.
                if (Definition != null)
                {
                    Definition.Dispose();
                    Definition = null;
                }
                if (CurrentStateDefinition != null)
                {
                    CurrentStateDefinition.Dispose();
                    CurrentStateDefinition = null;
                }
                // Clearing the texts empties any labels still bound to them.
                LocalizedText = null;
                DisConnectedText = null;
            }
        }
    }
}
