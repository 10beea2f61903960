/*
 * Wraps a numeric up-down box bound to one device data item and marks the item as needing a write
 * when the shown value differs from the device value. Initialize runs the base setup first and
 * then InitialSetup, which reads size, visibility, enablement, margin and limits from the control
 * definition and device features. Edits go through ValueChanged to OnDataChanged, which compares
 * against the device value and sets the hot flag, yellow background and status icon.
 * SetValueForControl brings in a new device value on the UI thread and clears the pending state.
 */
using MahApps.Metro.Controls;
using ProLink.Core;
using System.Windows;
using System.Windows.Media;
using System.Text.RegularExpressions;
using System.Windows.Input;
using ProLink.Core.Client;
using System;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for UpdownDecimalControl.xaml
    /// </summary>
    public partial class UpDownDecimalControl : ProLinkDataControl
    {
        #region Constructor
        public UpDownDecimalControl()
        {
            InitializeComponent();
        }
        #endregion

        #region IDataWidget Members
        public override void Initialize()
        {
            base.Initialize();
            InitialSetup();
        }
        #endregion

        #region UpDown Decimal Methods
        private void InitialSetup()
        {
            // With no data item bound, none of the definition settings are applied and the control
            // keeps its XAML defaults.
            if (this.DataItem != null)
            {
                UpdownCntrl.Value = 0.0;
                UpdownCntrl.Foreground = Brushes.Black;
                UpdownCntrl.TextAlignment = TextAlignment.Left;

                // A width of -1 leaves the XAML width in place.
                if (Definition.Width != -1)
                {
                    UpdownCntrl.Width = Definition.Width;
                }

                // A non-empty IncludeIf expression overrides Definition.Visible by whether the
                // device's feature set matches it.
                if (!string.IsNullOrWhiteSpace(Definition.IncludeIf))
                {
                    if (!Context.Device.IsFeatureSetMatch(Definition.IncludeIf))
                    {
                        Definition.Visible = false;
                    }
                    else
                    {
                        Definition.Visible = true;
                    }
                }

                UpdownCntrl.IsEnabled = Definition.Enabled;
                if (!UpdownCntrl.IsEnabled)
                {
                    UpdownCntrl.IsEnabled = false;
                }

                if (Definition.Visible)
                    UpdownCntrl.Visibility = System.Windows.Visibility.Visible;
                else
                    UpdownCntrl.Visibility = System.Windows.Visibility.Collapsed;

                if (!string.IsNullOrWhiteSpace(Definition.Margin))
                {
                    // The margin string is read as four comma-separated numbers in left, top,
                    // right, bottom order; for example "5,0,5,0" gives 5 left and right.
                    string[] _MargiArr = Definition.Margin.Split(new string[] { "," }, System.StringSplitOptions.RemoveEmptyEntries);
                    this.Margin = new System.Windows.Thickness(Convert.ToDouble(_MargiArr[0]), Convert.ToDouble(_MargiArr[1]), Convert.ToDouble(_MargiArr[2]), Convert.ToDouble(_MargiArr[3]));
                }

                
                UpdownControlDefinition _TempDef = this.Definition as UpdownControlDefinition;
                if (_TempDef != null)
                {
                    // The starting value is taken from IncrementValue.
                    UpdownCntrl.Value = _TempDef.IncrementValue;
                    if (UpdownCntrl.Value != null)
                    {
                        // A maximum of 1 or below is not applied and the control keeps its default
                        // maximum, while the minimum is always copied.
                        if (_TempDef.MaxValue > 1)
                            UpdownCntrl.Maximum = _TempDef.MaxValue;

                        UpdownCntrl.Minimum = _TempDef.MinValue;
                    }
                }
                NDDADataItemDefinition dataItemTag = ((Device)this.DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(this.Definition.DataItem);
                DataItemDefinition _TempDataItem = dataItemTag;
                // While an operator is logged in, this rule decides enablement and replaces the
                // value set from Definition.Enabled.
                if ((_TempDataItem != null) && (this.Context != null) && ((bool)this.Context.Device.IsFeatureEnabled("IsOperatorLoggedIn")))
                {
                    UpdownCntrl.IsEnabled = _TempDataItem.IsOperatorlogInFieldVisible;
                }
            }
        }

        private void OnDataChanged()
        {
            if (this.DataItem != null && this.DataItem.DeviceValue != null)
	        {
                double CurrentVal;
                // A device value that does not parse leaves CurrentVal at 0, so it is compared as
                // 0.
                double.TryParse(this.DataItem.DeviceValue.ToString(), out CurrentVal);

                // An empty box counts as a pending change, but UserValue is not updated in this
                // case.
                if (UpdownCntrl.Value == null)
                {
                    this.DataItem.IsHot = true;
                    // A disabled control still marks the item hot but shows no yellow background
                    // or status icon.
                    if (UpdownCntrl.IsEnabled)
                    {
                        UpdownCntrl.Background = new SolidColorBrush(Colors.Yellow);
                        StatusIcon.SetStatus(IOStatus.NEEDS_WRITE);
                    }
                }
                else if (CurrentVal != Convert.ToDouble(UpdownCntrl.Value)) 
                {
                    this.DataItem.IsHot = true;
                    this.DataItem.UserValue = UpdownCntrl.Value;
                    if (UpdownCntrl.IsEnabled)
                    {
                        UpdownCntrl.Background = new SolidColorBrush(Colors.Yellow);
                        StatusIcon.SetStatus(IOStatus.NEEDS_WRITE);
                    }
                }
                else
                {
                    // When the box again equals the device value, the pending state is cleared.
                    this.DataItem.IsHot = false;
                    UpdownCntrl.Background = new SolidColorBrush(Colors.White);
                    StatusIcon.Visibility = Visibility.Hidden;
                }
	        }
        }

        private void UpdownCntrl_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double?> e)
        {
            OnDataChanged();
        }

        private delegate void SetTextDelegate(double updateVal);

        public void SetValueForControl(double updateVal)
        {
            if (this.Dispatcher.CheckAccess())
            {
                
                if (this.DataItem != null)
                {
                 // Both values are set before the box changes, so the ValueChanged handler that
                 // follows finds them equal and leaves the item clean.
                 this.DataItem.Value = updateVal;
                 this.DataItem.DeviceValue = updateVal;
                 this.DataItem.IsHot = false;
                 UpdownCntrl.Background = new SolidColorBrush(Colors.White);
                 StatusIcon.Visibility = Visibility.Hidden;
                }
                UpdownCntrl.Value =   updateVal;
            }
            else
            {
                // Calls from other threads are passed to the UI thread with a blocking Invoke,
                // which runs this method again there.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetTextDelegate(SetValueForControl), updateVal);
            }
        }

        private void UpdownCntrl_PreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            Regex regex = new Regex("[^0-9]+"); //regex that matches disallowed text
            // Any input containing a character other than a digit is rejected, so "7" is accepted
            // but "." or "-" is blocked.
            e.Handled = regex.IsMatch(e.Text);
            if (!e.Handled)
            {
                UpdownCntrl.Background = new SolidColorBrush(Colors.Yellow);
                // Accepted keystrokes mark the item hot right away, before the value is committed
                // to the box.
                this.DataItem.IsHot = true;
                StatusIcon.SetStatus(IOStatus.NEEDS_WRITE);
            }
        }
        #endregion        
    }
}
