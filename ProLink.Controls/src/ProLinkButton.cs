/*
 * Renders a WPF button from a ButtonDefinition (or ImageButtonDefinition) and routes its clicks to
 * the device widget. Initialize must run after Definition, DeviceWidget and Context are set. It
 * applies label, tooltip, margin, size, alignment and license state, then hooks Click, MouseEnter
 * and the resource provider's LanguageChanged. ApplyLabels fills the content from localized
 * strings, both at setup and on every language change. The Enabled, Default and Visible setters
 * apply their values on the UI thread through Dispatcher.Invoke, so they can be called from other
 * threads. Close and Dispose both detach the language handler; Dispose also disposes the
 * definition and drops the injected references.
 */
namespace ProLink.Controls
{
    using Microsoft.Practices.Composite.Events;
    using Unity;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.Core.Util;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;

    /// <summary>
    /// Button control driven by a button definition.
    /// </summary>
    public class ProLinkButton : Button, IProLinkControl, IDisposable, IProLinkControlEx, ILocalizable
    {
        /// <summary>
        /// Points the default style key at this type, so WPF looks up a style keyed to
        /// ProLinkButton rather than using the plain Button style.
        /// </summary>
        static ProLinkButton()
        {
            FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(ProLinkButton), new FrameworkPropertyMetadata(typeof(ProLinkButton)));
        }

        /// <summary>
        /// Holds the last value accepted by Enabled and is what the getter returns; it can differ
        /// from IsEnabled, because Initialize sets IsEnabled directly.
        /// </summary>
        private bool _Enabled;
        /// <summary>
        /// A single tooltip instance reused on every mouse enter; its content is replaced each time
        /// rather than a new ToolTip being created.
        /// </summary>
        private readonly ToolTip toolTip = new ToolTip();

        /// <summary>
        /// Gets or sets the Unity container.
        /// </summary>
        /// <value>The Unity container.</value>
        public IUnityContainer Container
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the event aggregator.
        /// </summary>
        /// <value>The event aggregator.</value>
        public IEventAggregator EventAggregator
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the control definition which is a <see cref="ProLink.Core.ControlDefinition"/> instance.
        /// </summary>
        /// <value>The definition.</value>
        public ControlDefinition Definition
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets HideorShowVisibility.
        /// </summary>
        /// <value>HideorShowVisibility.</value>
        public bool HideorShowVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the device widget.
        /// </summary>
        /// <value>The device widget.</value>
        public IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the context.
        /// </summary>
        /// <value>The context.</value>
        public IDeviceContext Context
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLink.Controls.ProLinkButton"/> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        public bool Enabled
        {
            get
            {
                return this._Enabled;
            }

            set
            {
                // Invoke runs synchronously on the UI thread, so the value is applied before the
                // setter returns, even when it is called from a worker thread.
                this.Dispatcher.Invoke(() =>
                    {
                        // When Context is null nothing is written, so both _Enabled and IsEnabled
                        // keep their previous values.
                        if (Context != null)
                        {
                            if (Context.Device.IsFeatureEnabled("IsWiFi"))
                            {
                                // When the IsWiFi and IsOperatorLoggedIn features are both on, the
                                // definition's IsOperatorButtonVisible decides: false forces the
                                // button disabled whatever value is passed, and true lets the
                                // value through. Example: value true, operator logged in, flag
                                // false gives IsEnabled false.
                                if (Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
                                {
                                    if (!Definition.IsOperatorButtonVisible)
                                    {
                                        this._Enabled = false;
                                        this.IsEnabled = false;
                                        return;
                                    }
                                    else
                                    {
                                        this._Enabled = value;
                                        this.IsEnabled = value;
                                        return;
                                    }
                                }
                                else
                                {
                                    this._Enabled = value;
                                    this.IsEnabled = value;
                                    return;
                                }
                            }
                            else
                            {
                                // Without the IsWiFi feature, the requested value is applied
                                // unchanged.
                                this._Enabled = value;
                                this.IsEnabled = value;
                            }
                        }
                    });
            }
        }

        private bool _Default;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLink.Controls.ProLinkButton"/> is default.
        /// </summary>
        /// <value><c>true</c> if default; otherwise, <c>false</c>.</value>
        public bool Default
        {
            get
            {
                return this._Default;
            }

            set
            {
                // The backing field is set on the calling thread; only IsDefault, a dependency
                // property, is applied on the UI thread.
                this._Default = value;
                this.Dispatcher.Invoke(() =>
                {
                    this.IsDefault = value;
                });
            }
        }

        public bool _Visible;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="ProLink.Controls.ProLinkButton"/> is visible.
        /// </summary>
        /// <value><c>true</c> if visible; otherwise, <c>false</c>.</value>
        public bool Visible
        {
            get
            {
                return this._Visible;
            }

            set
            {
                this._Visible = value;
                this.Dispatcher.Invoke(() =>
                {
                    // False maps to Collapsed, so a hidden button also gives up its layout space.
                    this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                });
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            bool isLicensed = true;

            // Only ButtonDefinition instances and derived types configure the button; any other
            // definition leaves the control untouched, with no handlers attached.
            ButtonDefinition buttonDef = this.Definition as ButtonDefinition;

            if (buttonDef == null)
            {
                return;
            }

            if (DeviceWidget != null && DeviceWidget.Definition != null)
            {
                // For device type code 78 on the Step4FieldReferencePointWidget, the IsFRPSuccess
                // feature picks the label before ApplyLabels reads it. The definition itself is
                // modified, so the chosen label persists through later label refreshes.
                if (Context.Device.Identity.DeviceTypeCode == 78 && DeviceWidget.Definition.Name == "Step4FieldReferencePointWidget")
                {
                    if (DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess"))
                    {
                        buttonDef.Label = Context.ResourceProvider.GetString("ResetFieldReferencePoint");
                    }
                    else
                    {
                        buttonDef.Label = Context.ResourceProvider.GetString("SetRunReferencePoint");
                    }
                }
            }

            if (!string.IsNullOrWhiteSpace(buttonDef.Description))
            {
                // Sets a plain localized string as the tooltip; ShowOnDisabled keeps it showing
                // while the button is disabled. The MouseEnter handler later replaces it with the
                // shared ToolTip object.
                this.ToolTip = DeviceWidget.ResourceProvider.GetString(buttonDef.Description);
                ToolTipService.SetShowOnDisabled(this, true);
            }

            if (!string.IsNullOrWhiteSpace(buttonDef.Margin))
            {
                string[] margins = buttonDef.Margin.Split(new string[] { ",", }, StringSplitOptions.RemoveEmptyEntries);
                this.Margin = new Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
            }

            // Any Height other than -1 is replaced by a fixed 21; the four named buttons below
            // then get 26 regardless.
            if (buttonDef.Height != -1)
            {
                this.Height = 21;
            }

            if (buttonDef.Name == "Trend" || buttonDef.Name == "Log" || buttonDef.Name == "DeviceInformation" || buttonDef.Name == "MeasurementConfidence")
            {
                this.Height = 26;
                this.FontSize = 14;
            }

            // Zero means unset for MinWidth and -1 means unset for Width; unset values keep
            // whatever the style provides.
            if (buttonDef.MinWidth != 0)
            {
                this.MinWidth = buttonDef.MinWidth;
            }

            if (buttonDef.Width != -1)
            {
                this.Width = buttonDef.Width;
            }

            if (!string.IsNullOrWhiteSpace(buttonDef.LicensedIf))
            {
                // An empty LicensedIf leaves the button licensed; otherwise the license service
                // decides.
                isLicensed = Context.LicenseService.IsValid(buttonDef.LicensedIf);
            }

            if (isLicensed)
            {
                if (!string.IsNullOrEmpty(buttonDef.HorizontalAlignment))
                {
                    switch (buttonDef.HorizontalAlignment)
                    {
                        case "Stretch":
                            this.HorizontalAlignment = HorizontalAlignment.Stretch;
                            break;
                        case "Center":
                            this.HorizontalAlignment = HorizontalAlignment.Center;
                            break;
                        case "Left":
                            this.HorizontalAlignment = HorizontalAlignment.Left;
                            break;
                        case "Right":
                            this.HorizontalAlignment = HorizontalAlignment.Right;
                            break;
                        default:
                            break;
                    }
                }
                // Click is wired only for licensed buttons, so an unlicensed button never
                // dispatches actions, even if it is shown later.
                this.Click += new RoutedEventHandler(this.ProLinkButton_Click);
                // IsEnabled is set directly here, bypassing the Enabled setter and its operator
                // rules.
                this.IsEnabled = this.Definition.Enabled;
                this.Visible = this.Definition.Visible;
                this.DataContext = this.Definition;
                this.Default = buttonDef.IsDefault;
                this.ApplyLabels();
            }
            else
            {
                // Unlicensed buttons are hidden and disabled, and the definition is updated to
                // match, so anything reading it sees the same state.
                this.IsEnabled = false;
                this.Visible = false;
                this.Definition.Enabled = false;
                this.Definition.Visible = false;
                this.DataContext = buttonDef;
            }

            // Both branches subscribe to LanguageChanged, so a language change runs ApplyLabels
            // even for an unlicensed button.
            this.Context.ResourceProvider.LanguageChanged += this.ResourceProvider_LanguageChanged;
            this.MouseEnter += new MouseEventHandler(this.ProLinkButton_MouseEnter);
        }

        private void ProLinkButton_MouseEnter(object sender, RoutedEventArgs e)
        {
            var button = sender as ProLinkButton;
            if (button != null)
            {
                var def = button.Definition;
                if (def != null)
                {
                    var description = def.Description;

                    // Without a description, the tooltip already set is left as it is.
                    if (string.IsNullOrWhiteSpace(description))
                    {
                        return;
                    }

                    // Looks up the text on each hover, so the tooltip follows the current
                    // language.
                    toolTip.Content = DeviceWidget.ResourceProvider.GetString(description);

                    ToolTipService.SetIsEnabled(this.toolTip, true);

                    this.ToolTip = this.toolTip;
                }
            }
        }

        private void ResourceProvider_LanguageChanged(string culture)
        {
            this.ApplyLabels();
        }

        private void ApplyLabels()
        {
            // Image buttons show a picture instead of a label. The image is loaded only when the
            // resolved file exists; otherwise the current content stays.
            var buttonDef = Definition as ImageButtonDefinition;

            if (buttonDef != null)
            {
                string absolutePath = ProLinkPath.GetAbsoultePath(buttonDef.ImageSource);
                if (File.Exists(absolutePath))
                {
                    this.Content = new Image { Source = new BitmapImage(new Uri(absolutePath)), VerticalAlignment = VerticalAlignment.Center };
                }

                // The image button's Text is fixed to the OpenProcessViz resource, and the
                // definition's Width and Height are applied directly, overriding the sizing done
                // in Initialize.
                buttonDef.Text = DeviceWidget.ResourceProvider.GetString("OpenProcessViz");
                this.Width = buttonDef.Width;
                this.Height = buttonDef.Height;
            }
            else
            {
                // Label holds a resource key; the localized text for it becomes the content.
                this.Content = DeviceWidget.ResourceProvider.GetString(Definition.Label);

                if (Definition.IsContentNotBold)
                {
                    this.FontWeight = FontWeights.Normal;
                }
            }
        }

        /// <summary>
        /// Handles the <see cref="Click"/> event of this control
        /// </summary>
        /// <param name="sender">The object that fired the event</param>
        /// <param name="e">Event data</param>
        private void ProLinkButton_Click(object sender, RoutedEventArgs e)
        {
            ButtonDefinition definition = this.Definition as ButtonDefinition;
            (sender as Button).Focus();
            if (this.DeviceWidget != null && definition != null)
            {
                // ActionType selects the dispatch: UseCase launches a use case, while Event and
                // Operation go to the widget. Any other value, a null widget or a non-button
                // definition does nothing, and matching is case-sensitive.
                if (!string.IsNullOrEmpty(definition.ActionType) && definition.ActionType.Equals("UseCase"))
                {
                    this.DeviceWidget.Context.UseCaseController.LaunchUseCase(definition.Action);
                }
                else if (string.Equals(definition.ActionType, "Event"))
                {
                    this.DeviceWidget.ExecuteEvent(definition.Action);
                }
                else if (string.Equals(definition.ActionType, "Operation"))
                {
                    this.DeviceWidget.ExecuteOperation(definition.Action);
                }
            }
        }

        /// <summary>
        /// Closes this instance.
        /// </summary>
        public void Close()
        {
            // Close dereferences Context, so it must run before Dispose clears it.
            this.Context.ResourceProvider.LanguageChanged -= this.ResourceProvider_LanguageChanged;
            this.Context.Device.RemoveControl(this.DeviceWidget);
        }

        /// <summary>
        /// Called when the culture is changed.
        /// </summary>
        /// <param name="culture"></param>
        public void OnCultureChanged(string culture)
        {
            ApplyLabels();
        }

        /// <summary>
        /// Disposes this instance.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Dispose unmanaged resources
        /// </summary>
        /// <param name="isDisposable"><value>true</value>disposing</param>
        protected virtual void Dispose(bool isDisposable)
        {
            // After this block runs, Definition, Context and DeviceWidget are null, so Close and
            // OnCultureChanged must not be called afterwards.
            if (isDisposable)
            {
                if ((this.Context != null) && (this.Context.ResourceProvider != null))
                {
                    this.Context.ResourceProvider.LanguageChanged -= this.ResourceProvider_LanguageChanged;
                }

                if (this.Definition != null)
                {
                    this.Definition.Dispose();
                    this.Definition = null;
                }

                this.Click -= this.ProLinkButton_Click;
                this.DeviceWidget = null;
                this.Context = null;
                this.Container = null;
                this.EventAggregator = null;
            }
        }
    }

}
