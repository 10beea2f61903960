/*
 * Shows an image whose current state is held in the CurrentStateDefinition dependency property.
 * Initialize reads an ImageDefinition from Definition to set the size and alignment and the first
 * state, and it hooks the mouse handlers. SetImageSource replaces the state from any thread by
 * marshalling onto the UI thread. A left click runs the definition's Action as a use case, an
 * event or an operation, chosen by ActionType. Hovering shows the Description, looked up through
 * the widget's resource provider, as a tooltip.
 */
namespace ProLink.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;

    public class ProLinkImage : Image, IProLinkControl, IDisposable, ILocalizable
    {
        /// <summary>
        /// The property is registered with empty metadata, so its default is null and it has no
        /// change callback.
        /// </summary>
        public static readonly System.Windows.DependencyProperty CurrentStateDefinitionProperty = System.Windows.DependencyProperty.Register("CurrentStateDefinition", typeof(ImageDefinition), typeof(ProLinkImage), new System.Windows.UIPropertyMetadata());

        /// <summary>
        /// One ToolTip instance is reused for every hover and only its content is replaced.
        /// </summary>
        private readonly ToolTip toolTip = new ToolTip();

        /// <summary>
        /// The flag starts false and only the Visible setter changes it.
        /// </summary>
        public bool _Visible;

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public ImageDefinition CurrentStateDefinition
        {
            get
            {
                return (ImageDefinition)GetValue(CurrentStateDefinitionProperty);
            }
            set
            {
                SetValue(CurrentStateDefinitionProperty, value);
            }
        }

        public void Initialize()
        {
            // Definition must be an ImageDefinition; any other type makes the cast return null,
            // and the Height check below then throws.
            ImageDefinition imageLabelDefinition = Definition as ImageDefinition;

            // Height and Width are each applied only when that value is not -1.
            if (imageLabelDefinition.Height != -1 || imageLabelDefinition.Width != -1)
            {
                if (imageLabelDefinition.Height != -1)
                    this.Height = (double)imageLabelDefinition.Height;
                if (imageLabelDefinition.Width != -1)
                    this.Width = (double)imageLabelDefinition.Width;
            }

            // The first state is the definition itself, until SetImageSource replaces it.
            this.CurrentStateDefinition = imageLabelDefinition;
            // Only the exact string "Top" changes the alignment; any other value keeps the
            // default.
            if (VerticalAlignment.Top.ToString() == Definition.Valign)
            {
                this.VerticalAlignment = VerticalAlignment.Top;
            }

            this.DataContext = this;
            this.MouseEnter += new MouseEventHandler(this.ProLinkImage_MouseEnter);
            this.MouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(ProLinkImage_MouseClick);
        }

        public delegate void SetStatusDelegate(string state, string ImageSource);

        /// <summary>
        /// On the UI thread this builds a new ImageDefinition with only Name and ImageSource set.
        /// From another thread it calls itself synchronously through the dispatcher, and that call
        /// takes the first branch.
        /// </summary>
        public void SetImageSource(string state, string ImageSource)
        {
            if (this.Dispatcher.CheckAccess())
            {
                ImageDefinition stateDef = new ImageDefinition();
                stateDef.Name = state;
                stateDef.ImageSource = ImageSource;
                CurrentStateDefinition = stateDef;
                this.DataContext = this;
            }
            else
            {
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal,
                                                              new SetStatusDelegate(this.SetImageSource),
                                                              state,
                                                              ImageSource);
            }
        }

        /// <summary>
        /// The image takes focus first, and then the action runs when both DeviceWidget and the
        /// ImageDefinition are present.
        /// </summary>
        private void ProLinkImage_MouseClick(object sender, System.Windows.RoutedEventArgs e)
        {
            ImageDefinition def = Definition as ImageDefinition;
            (sender as Image).Focus();
            if (DeviceWidget != null && def != null)
            {
                // ActionType is compared case-sensitively, and a null or unrecognised value runs
                // nothing.
                if (!string.IsNullOrEmpty(def.ActionType) && def.ActionType.Equals("UseCase"))
                {
                    this.DeviceWidget.Context.UseCaseController.LaunchUseCase(def.Action);
                }
                else if ("Event".Equals(def.ActionType))
                {
                    DeviceWidget.ExecuteEvent(def.Action);
                }
                else if ("Operation".Equals(def.ActionType))
                {
                    DeviceWidget.ExecuteOperation(def.Action);
                }
            }
        }

        private void ProLinkImage_MouseEnter(object sender, MouseEventArgs e)
        {
            ProLinkImage ctrl = sender as ProLinkImage;
            // The sender is taken to be this control, because this handler is attached only to
            // itself.
            string description = ctrl.Definition.Description;
            // With an empty description the handler returns, and any earlier tooltip stays in
            // place.
            if (string.IsNullOrWhiteSpace(description))
                return;

            // Description is used as a resource key, so the tooltip shows the string for the
            // current resources.
            this.toolTip.Content = DeviceWidget.ResourceProvider.GetString(description);

            ToolTipService.SetIsEnabled(this.toolTip, true);
            this.ToolTip = this.toolTip;
        }

        /// <summary>
        /// This is a plain flag and does not change IsEnabled.
        /// </summary>
        public bool Enabled { get; set; }

        public bool Visible
        {
            get
            {
                return _Visible;
            }

            set
            {
                _Visible = value;
                // Invoke is synchronous, so the setter returns only after Visibility is applied,
                // and Collapsed frees the layout space.
                this.Dispatcher.Invoke(new System.Action(() =>
                this.Visibility = value ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed));
            }
        }

        /// <summary>
        /// Unregisters this image's widget from the device held by the context.
        /// </summary>
        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        public bool HideorShowVisibility { get; set; }

        public void OnCultureChanged(string culture)
        {
        }

        #region Dispose
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Disposing only clears the state and the references this control holds.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                this.CurrentStateDefinition = null;
                this.DeviceWidget = null;
                this.Context = null;
                this.Definition = null;
            }
        }
        #endregion
    }
}
