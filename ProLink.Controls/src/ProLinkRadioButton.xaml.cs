/*
 * A WPF radio button bound to one device data item, with a localized label, an optional image and
 * a status icon that shows whether the user's choice is waiting to be written. Initialize gets the
 * bindable item from the widget and applies the definition's visibility, margins, group name,
 * enabled state and tooltip, then subscribes to item and language changes. Check changes from the
 * button, the label or the image all flow into OnDataChanged, which stores the state in the item
 * and marks it hot unless the definition auto-writes or the button is the default. Public setters
 * move to the UI thread by re-invoking themselves through the Dispatcher.
 */
#region

using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;

#endregion

namespace ProLink.Controls
{
    /// <summary>
    ///     Interaction logic for ProLinkRadioButton.xaml
    /// </summary>
    public partial class ProLinkRadioButton : ProLinkDataControl, IComponentConnector
    {
        /// <summary>
        /// Cached result of the last Enabled read or write; the getter recomputes it on the UI
        /// thread before returning it.
        /// </summary>
        private bool _IsControlEnabled = true;

        public ProLinkRadioButton()
        {
            InitializeComponent();
            // Hovering over the button or its label shows the same help text, and clicking the
            // label checks the button.
            radiobutton.PreviewMouseMove += radiobutton_PreviewMouseMove;
            radiobutton.Checked += ProLinkRadioButton_Checked;
            radiobutton.Unchecked += ProLinkRadioButton_Unchecked;
            txtblock.PreviewMouseLeftButtonDown += txtblock_PreviewMouseLeftButtonDown;
            txtblock.PreviewMouseMove += txtblock_PreviewMouseMove;
        }

        /// <summary>
        /// Sends the definition's localized description and label to the owning widget's help
        /// display.
        /// </summary>
        private void txtblock_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            DeviceWidget.ShowControlHelp(
                DeviceWidget.ResourceProvider.GetString(Definition.Description));
            DeviceWidget.ShowControlLabel(
                DeviceWidget.ResourceProvider.GetString(Definition.Label));
        }

        private void radiobutton_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            txtblock_PreviewMouseMove(sender, e);
        }

        private void txtblock_PreviewMouseLeftButtonDown(object sender,
            System.Windows.Input.MouseButtonEventArgs e)
        {
            // A click on the label of a disabled button leaves the selection unchanged.
            if (radiobutton.IsEnabled)
            {
                radiobutton.IsChecked = true;
            }
        }

        /// <summary>
        /// Both transitions run OnDataChanged, so when another button in the same group is
        /// selected, this button's item is also updated with false.
        /// </summary>
        private void ProLinkRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        private void ProLinkRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// While the device reports the IsOperatorLoggedIn feature, the definition's
        /// IsOperatorlogInFieldVisible flag decides the state and any assigned value is ignored;
        /// otherwise the WPF IsEnabled flag is read or written. Both accessors run synchronously
        /// through Dispatcher.Invoke.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (Context != null && Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
                    {
                        _IsControlEnabled = Definition.IsOperatorlogInFieldVisible;
                    }
                    else
                    {
                        _IsControlEnabled = IsEnabled;
                    }
                }));
                return _IsControlEnabled;
            }
            set
            {
                Dispatcher.Invoke(new Action(() =>
                {
                    if (Context != null && Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
                    {
                        _IsControlEnabled = Definition.IsOperatorlogInFieldVisible;
                        IsEnabled = _IsControlEnabled;
                        // Reading Enabled goes back through the getter, which recomputes the
                        // cached flag; a disabled control then receives its tooltip.
                        if (!Enabled) SetToolTip();
                    }
                    else
                    {
                        _IsControlEnabled = value;
                        IsEnabled = value;
                        if (!Enabled) SetToolTip();
                    }
                }));
            }
        }

        /// <summary>
        /// Off the UI thread, the call is re-sent synchronously through the Dispatcher and then
        /// takes the first branch; the other public setters follow the same pattern.
        /// </summary>
        public void SetText(string value)
        {
            if (Dispatcher.CheckAccess())
            {
                txtblock.Text = value;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetTextDelegate(SetText), value);
            }
        }

        /// <summary>
        /// Sets the button, the item's Checked flag and its Value together. OnDataChanged is called
        /// explicitly only for true, but changing IsChecked also raises Checked or Unchecked, which
        /// calls it as well.
        /// </summary>
        public void SetProLinkRadioButtonChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                radiobutton.IsChecked = value;
                DataItem.Checked = value;
                DataItem.Value = value;

                if (value)
                    OnDataChanged();
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetProLinkRadioButtonCheckedDelegate(SetProLinkRadioButtonChecked),
                    value);
            }
        }

        /// <summary>
        /// IsDefault is set before IsChecked, so the Checked event that follows reaches
        /// OnDataChanged's non-hot branch and a programmatic default never appears as a pending
        /// write. For true, OnDataChanged also runs once before the button changes.
        /// </summary>
        public void SetDataItemChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                if (value)
                {
                    Definition.IsDefault = true;
                    OnDataChanged();
                }
                else
                {
                    Definition.IsDefault = false;
                }

                radiobutton.IsChecked = value;
                DataItem.Checked = value;
                DataItem.Value = value;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemCheckedDelegate(SetDataItemChecked), value);
            }
        }

        /// <summary>
        /// Behaves like SetDataItemChecked without the extra OnDataChanged call; the state change
        /// still reaches OnDataChanged through the Checked and Unchecked handlers, with IsDefault
        /// already matching the value.
        /// </summary>
        public void RadioButtonChecked(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                if (value)
                {
                    Definition.IsDefault = true;
                    radiobutton.IsChecked = true;
                }
                else
                {
                    Definition.IsDefault = false;
                    radiobutton.IsChecked = false;
                }

                DataItem.Checked = value;
                DataItem.Value = value;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetRadioButtonCheckedDelegate(RadioButtonChecked), value);
            }
        }

        /// <summary>
        /// Off the UI thread the check is dispatched to the UI thread and its result is returned.
        /// </summary>
        public bool IsChecked()
        {
            if (Dispatcher.CheckAccess())
            {
                return (bool) radiobutton.IsChecked;
            }

            return (bool) Dispatcher.Invoke(DispatcherPriority.Normal,
                new SetDataItemIsCheckedDelegate(IsChecked));
        }

        /// <summary>
        /// Enables or disables the button, its label and the item together. A disabled label turns
        /// grey, and the status icon is Hidden rather than Collapsed, so it keeps its layout space.
        /// </summary>
        public void SetDataItemEnabled(bool value)
        {
            if (Dispatcher.CheckAccess())
            {
                radiobutton.IsEnabled = value;
                DataItem.Enabled = value;
                txtblock.IsEnabled = value;
                if (!value)
                {
                    txtblock.Foreground = new BrushConverter().ConvertFromString("#525252") as SolidColorBrush;
                }
                else
                {
                    txtblock.Foreground = new BrushConverter().ConvertFromString("#000000") as SolidColorBrush;
                }
                StatusIcon.Visibility = value ? Visibility.Visible : Visibility.Hidden;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemEnabledDelegate(SetDataItemEnabled),
                    value);
            }
        }

        public bool DefaultValue { get; set; }

        /// <summary>
        /// Removes the yellow pending-write highlight and resets the icon to ReadOk, the same
        /// visual reset as OnDataChanged's non-hot branch.
        /// </summary>
        public void SetBackgroundempty()
        {
            if (Dispatcher.CheckAccess())
            {
                txtblock.Background = null;
                StatusIcon.SetStatus(IOStatus.ReadOk);
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetBackgroundemptyDelegate(SetBackgroundempty));
            }
        }

        /// <summary>
        /// A tooltip is applied only when the definition is a RadioButtonDefinition with a
        /// non-blank ToolTip; otherwise the current tooltip stays.
        /// </summary>
        public void SetToolTip()
        {
            if (Dispatcher.CheckAccess())
            {
                if (Definition != null)
                {
                    RadioButtonDefinition radioButtonDefinition = Definition as RadioButtonDefinition;

                    if (radioButtonDefinition != null)
                    {
                        if (radioButtonDefinition.ToolTip != null &&
                            !String.IsNullOrWhiteSpace(radioButtonDefinition.ToolTip.ToString()))
                        {
                            radiobutton.ToolTip =
                                Context.Device.ResourceProvider.GetString(radioButtonDefinition.ToolTip);
                        }
                    }
                }
            }
            else
                Dispatcher.Invoke(DispatcherPriority.Normal,
                    new SetToolTipDelegate(SetToolTip));
        }

        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            // The label is re-read from resources after the base culture handling.
            txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// If the widget returns no data item, the method returns early and the control stays
        /// unconfigured. Image buttons apply IncludeIf to Definition.Visible, hide a blank label
        /// and read comma-separated margins; plain buttons only get their localized label.
        /// </summary>
        public override void Initialize()
        {
            DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.DataItem);
            if (DataItem == null)
                return;
            DataContext = DataItem;
            var radiodef = Definition as RadioButtonDefinition;

            if (Definition.IsImageRadioButton)
            {
                if (!String.IsNullOrWhiteSpace(Definition.IncludeIf))
                {
                    // Writes Visible into the definition itself, so every later visibility check
                    // in this method follows this result.
                    if (!Context.Device.IsFeatureSetMatch(Definition.IncludeIf))
                    {
                        Definition.Visible = false;
                    }
                    else
                    {
                        Definition.Visible = true;
                    }
                }

                if (String.IsNullOrWhiteSpace(Definition.Label))
                {
                    txtblock.Visibility = Visibility.Collapsed;
                }
                else
                {
                    txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
                    txtblock.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
                }

                if (radiodef != null && !String.IsNullOrWhiteSpace(radiodef.ImageSource))
                {
                    image.Visibility = Visibility.Visible;
                    image.Source = new ImageSourceConverter().ConvertFrom(radiodef.ImageSource) as ImageSource;
                    image.Height = radiodef.Height;

                    if (!String.IsNullOrWhiteSpace(radiodef.ImageMargin))
                    {
                        // Margins are left,top,right,bottom text: "10,0,10,0" gives left 10, top
                        // 0, right 10, bottom 0. RemoveEmptyEntries drops empty parts, and fewer
                        // than four entries throws when indexed.
                        var margin = radiodef.ImageMargin.Split(new[] {","},
                            StringSplitOptions.RemoveEmptyEntries);
                        stkPanelRadioButton.Margin = new Thickness(Convert.ToDouble(margin[0]),
                            Convert.ToDouble(margin[1]), Convert.ToDouble(margin[2]), Convert.ToDouble(margin[3]));
                    }

                    if (!String.IsNullOrWhiteSpace(radiodef.RadiobuttonMargin))
                    {
                        var margin = radiodef.RadiobuttonMargin.Split(new[] {","},
                            StringSplitOptions.RemoveEmptyEntries);
                        radiobutton.Margin = new Thickness(Convert.ToDouble(margin[0]),
                            Convert.ToDouble(margin[1]), Convert.ToDouble(margin[2]), Convert.ToDouble(margin[3]));
                        // The status icon gets the same margin as the button.
                        StatusIcon.Margin = new Thickness(Convert.ToDouble(margin[0]),
                            Convert.ToDouble(margin[1]), Convert.ToDouble(margin[2]), Convert.ToDouble(margin[3]));
                    }
                }
                else
                {
                    image.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
                txtblock.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            }

            radiobutton.Name = Definition.Name;

            // A default button starts checked, which raises Checked; because IsDefault is true,
            // OnDataChanged stores the value without marking it hot.
            if (Definition.IsDefault)
                {
                    radiobutton.IsChecked = true;
                }



            // A width of -1 leaves the width to the layout.
            if (Definition.Width != -1)
            {
                Width = Definition.Width;
            }

            if (radiodef != null)
                radiobutton.GroupName = Context.Device.DeviceID + radiodef.GroupName;

            if (!String.IsNullOrWhiteSpace(radiodef.Margin))
            {
                var margin = radiodef.Margin.Split(new[] {","},
                    StringSplitOptions.RemoveEmptyEntries);
                // This margin applies to the whole control, in the same four-number format as
                // above.
                Margin = new Thickness(Convert.ToDouble(margin[0]),
                    Convert.ToDouble(margin[1]), Convert.ToDouble(margin[2]), Convert.ToDouble(margin[3]));
            }

            // Keeps the item's Checked flag in step with values that arrive on Value.
            DataItem.PropertyChanged += DataItem_PropertyChanged;

            radiobutton.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            StatusIcon.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;

            IsEnabled = Definition.Enabled;
            radiobutton.IsEnabled = Definition.Enabled;
            txtblock.IsEnabled = Definition.Enabled;
            IsEnabled = Definition.Enabled;
            // A disabled definition hides the icon, greys the label and puts the tooltip on the
            // whole control instead of on the button.
            StatusIcon.Visibility = Definition.Enabled ? Visibility.Visible : Visibility.Hidden;
            if (!Definition.Enabled)
            {
                txtblock.IsEnabled = false;
                txtblock.Foreground =
                    new BrushConverter().ConvertFromString("#525252") as SolidColorBrush;
                if (radiodef != null && radiodef.ToolTip != null &&
                    !String.IsNullOrWhiteSpace(radiodef.ToolTip))
                {
                    ToolTip = Context.Device.ResourceProvider.GetString(
                        radiodef.ToolTip);
                }
            }

            if (!string.IsNullOrWhiteSpace(Definition.IncludeIf))
            {
                // When the feature set does not match, every part is disabled whatever
                // Definition.Enabled says, while the icon still follows Definition.Enabled.
                if (!Context.Device.IsFeatureSetMatch(Definition.IncludeIf))
                {
                    IsEnabled = false;
                    radiobutton.IsEnabled = false;
                    txtblock.IsEnabled = false;
                    StatusIcon.Visibility = Definition.Enabled ? Visibility.Visible : Visibility.Hidden;
                    if (radiodef != null && radiodef.ToolTip != null &&
                        !String.IsNullOrWhiteSpace(radiodef.ToolTip))
                    {
                        ToolTip = Context.Device.ResourceProvider.GetString(
                            radiodef.ToolTip);
                    }
                }
            }

            // Subscribed on every Initialize call; Dispose unsubscribes.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }


        private void ResourceProvider_LanguageChanged(string culture)
        {
            // Re-localizes the label when the resource provider switches language.
            txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
        }

        protected override void Dispose(bool disposable)
        {
            // The language handler reads Definition, which the base Dispose clears.
            if (disposable && Context != null && Context.ResourceProvider != null)
                Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            base.Dispose(disposable);
        }

        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A non-null Value is mirrored into Checked through Convert.ToBoolean, so a value of 1
            // or "True" marks the item checked.
            if (e.PropertyName == "Value" && DataItem.Value != null)
            {
                DataItem.Checked = Convert.ToBoolean(DataItem.Value);
            }
        }

        /// <summary>
        /// Both branches store the button's state as the user value. The first branch also marks
        /// the item hot, turns the label yellow and shows WriteHot, or hides the icon when the
        /// definition is disabled. Example: selecting a non-default, non-auto-write button A makes
        /// it hot; button B in the same group unchecks and stores false without being hot.
        /// </summary>
        private void OnDataChanged()
        {
            if (DataItem != null)
            {
                var definition = Definition as RadioButtonDefinition;

                if (definition != null && !((RadioButtonDefinition) Definition).AutoWrite && radiobutton.IsChecked == true &&
                    !Definition.IsDefault)
                {
                    DataItem.IsHot = true;
                    txtblock.Background = new SolidColorBrush(Colors.Yellow);

                    if (Definition.Enabled)
                        StatusIcon.SetStatus(IOStatus.WriteHot);
                    else
                        StatusIcon.Visibility = Visibility.Hidden;

                    DataItem.SetUserValue(radiobutton.IsChecked.Value);
                    DataItem.Checked = radiobutton.IsChecked.Value;
                }
                else
                {
                    DataItem.SetUserValue(radiobutton.IsChecked.Value);
                    DataItem.Checked = radiobutton.IsChecked.Value;
                    DataItem.IsHot = false;
                    txtblock.Background = null;
                    StatusIcon.SetStatus(IOStatus.ReadOk);
                }
            }
        }

        public void SetStatusIcon(IOStatus status)
        {
            if (Dispatcher.CheckAccess())
            {
                StatusIcon.SetStatus(status);
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetSetStatusIconDelegate(SetStatusIcon), status);
            }
        }

        /// <summary>
        /// The image click goes through SetProLinkRadioButtonChecked, so OnDataChanged can run both
        /// from the Checked event and from the explicit call.
        /// </summary>
        private void image_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            SetProLinkRadioButtonChecked(true);
        }

        /// <summary>
        /// Delegate types for re-invoking the public methods through the Dispatcher, each matching
        /// its method's signature.
        /// </summary>
        private delegate void SetBackgroundemptyDelegate();

        private delegate void SetDataItemCheckedDelegate(bool value);

        private delegate void SetDataItemEnabledDelegate(bool value);

        private delegate bool SetDataItemIsCheckedDelegate();

        private delegate void SetProLinkRadioButtonCheckedDelegate(bool value);

        private delegate void SetRadioButtonCheckedDelegate(bool value);

        private delegate void SetSetStatusIconDelegate(IOStatus status);

        private delegate void SetTextDelegate(string value);

        private delegate void SetToolTipDelegate();
    }
}
