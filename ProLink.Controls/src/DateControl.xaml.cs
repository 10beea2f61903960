/*
 * Shows a device data item as a date picker in a WPF control and marks the item hot while the user
 * edits it. Initialize picks the layout style from the definition's type, applies background and
 * width, arranges the grid and subscribes to the data item's PropertyChanged. Those notifications
 * are run on the UI thread, where IsHot switches the picker between a yellow and a white
 * background. Key, focus and calendar events call OnDataChanged or UpdateDataitemBackground to set
 * IsHot. SelectedDateChanged copies the picked date into UserValue only while the item is hot.
 * ProLinkDatePicker exposes its internal text box so the highlight can reach it.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using ProLink.Core.Configuration;
using ProLink.Core;
using ProLink.Core.Client;
using System.ComponentModel;


namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for DateControl.xaml
    /// </summary>
    public partial class DateControl : ProLinkDataControl
    {
        /// <summary>
        /// One logger is shared by all instances. Handler exceptions are written to it and not
        /// rethrown.
        /// </summary>
        private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// True between CalendarOpened and CalendarClosed. Date_LostFocus checks it so that focus
        /// moving into the calendar popup does not trigger a comparison.
        /// </summary>
        private bool IscalenderOpen= false;

        #region Constructor

        public DateControl()
        {
            InitializeComponent();
            // Dispose removes this handler again.
            MouseEnter += new MouseEventHandler(ProLinkLineText_MouseEnter);
        }

        #endregion

        #region Event handling

        /// <summary>
        /// Before Initialize there is no Definition, so nothing is shown. The sender check limits
        /// the help and label updates to events raised by this control itself.
        /// </summary>
        void ProLinkLineText_MouseEnter(object sender, MouseEventArgs e)
        {
            if (Definition == null)
            {
                return;
            }

            if (sender == this)
            {
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
                DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
            }
        }

        #endregion

        #region Control Type

        /// <summary>
        /// Maps the layout style to a definition subclass. Name, label, enabled and visible state
        /// are then copied from the control, so Enabled goes through the feature-dependent getter
        /// below.
        /// </summary>
        public override ControlDefinition CreateControlDefinition()
        {
            ControlDefinition def = null;
            switch (ControlType)
            {
                case ControlStyle.Line:
                    def = new LineDateDefinition();
                    break;
                case ControlStyle.Wave:
                    def = new WaveDateDefinition();
                    break;
                case ControlStyle.Plain:
                    def = new DateDefinition();
                    break;
                default:
                    // A style with no date definition of its own (TextUnit, SelectButton) takes the plain one.
                    def = new DateDefinition();
                    break;
            }
            def.Name = ControlName;
            def.Label = ControlLabel;
            def.Enabled = Enabled;
            def.Visible = Visible;
            return def;
        }

        /// <summary>
        /// Only moves existing XAML elements between grid cells. TextUnit and unknown styles keep
        /// the layout defined in XAML.
        /// </summary>
        protected override void ApplyControlState()
        {
            switch (ControlType)
            {
                case ControlStyle.Line:
                    SetLineStyle();
                    break;
                case ControlStyle.Wave:
                    SetWaveStyle();
                    break;
                case ControlStyle.Plain:
                    SetPlainStyle();
                    break;
                case ControlStyle.TextUnit:
                default:
                    break;
            }
        }

        /// <summary>
        /// With the "IsOperatorLoggedIn" feature on, the enabled state comes from the data item
        /// tag's IsOperatorlogInFieldVisible flag. The setter applies that flag instead of value.
        /// With no tag, the getter returns false and the setter leaves DateGrid as it is. Without
        /// the feature, the property reads and writes DateGrid.IsEnabled.
        /// </summary>
        public override bool Enabled
        {
            get
            {
                if (Context != null && Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
                {
                    // The cast requires DeviceWidget.Device to be a Device. Any other type throws
                    // InvalidCastException.
                    NDDADataItemDefinition def = ((Device)DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
                    if (def != null)
                    {
                        return def.IsOperatorlogInFieldVisible;
                    }
                    return false;
                }
                else
                {
                    return DateGrid.IsEnabled;
                }
            }
            set
            {
                if (Context != null && Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
                {
                    NDDADataItemDefinition def = ((Device)DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
                    if (def != null)
                    {
                        if (def.IsOperatorlogInFieldVisible == true)
                            DateGrid.IsEnabled = true;
                        else
                            DateGrid.IsEnabled = false;
                    }
                }
                else
                {
                    DateGrid.IsEnabled = value;
                }
            }
        }


        #endregion

        #region Initialization

        /// <summary>
        /// ControlType is set from the definition's type before ApplyControlState, so the grid
        /// layout matches the definition. A definition that matches none of the three types leaves
        /// ControlType unchanged.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            InitializeConverter();
            if (!Definition.ShowUnit)
            {
                Unit.Visibility = Visibility.Collapsed;
            }
            if (Definition is WaveDateDefinition)
            {
                ControlType = ControlStyle.Wave;
            }
            else if (Definition is LineDateDefinition)
            {
                ControlType = ControlStyle.Line;
            }
            else if (Definition is DateDefinition)
            {
                ControlType = ControlStyle.Plain;
            }

            // BrushConverter accepts colour names or hex strings such as "#FFFF00". A string it
            // cannot parse makes ConvertFrom throw.
            if (!string.IsNullOrEmpty(Definition.Background))
            {
                BrushConverter converter = new BrushConverter();
                Brush brush = (Brush)converter.ConvertFrom(Definition.Background);
                Date.Background = brush;
            }
            // A width of -1 keeps the width set in XAML.
            if (Definition.Width != -1)
            {
                Date.Width = (double)Definition.Width;
            }
            ApplyControlState();
            // XAML bindings resolve against this control's own properties.
            this.DataContext = this;
            
            if (DataItem != null)
            {
                DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItem_PropertyChanged);
            }
        }

        #endregion

        #region Process Properties

        /// <summary>
        /// PropertyChanged can be raised on any thread. Dispatcher.Invoke runs the handler
        /// synchronously on the UI thread, and exceptions thrown there are logged instead of
        /// reaching the object that raised the event.
        /// </summary>
        void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), new object[] {sender, e});
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

        }

        /// <summary>
        /// Only IsHot is handled. Date.TextBox stays null until the picker's first render, so
        /// before then only the picker background changes.
        /// </summary>
        void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsHot")
            {
                if ((DataItem).IsHot)
                {
                    Date.Background = System.Windows.Media.Brushes.Yellow;
                    if (Date.TextBox != null)
                    {
                        Date.TextBox.Background = System.Windows.Media.Brushes.Yellow;
                        Date.TextBox.BorderBrush = System.Windows.Media.Brushes.Yellow;
                    }
                }
                else
                {
                    Date.Background = System.Windows.Media.Brushes.White;
                    if (Date.TextBox != null)
                    {
                        Date.TextBox.BorderBrush = System.Windows.Media.Brushes.White;
                        Date.TextBox.Background = System.Windows.Media.Brushes.White;
                    }
                }

            }
        }

        /// <summary>
        /// Setting IsHot comes back through DataItem_PropertyChanged, which paints the picker
        /// yellow.
        /// </summary>
        void OnDataChanged()
        {
            if (DataItem != null)
            {
                DataItem.IsHot = true;
            }
        }

        #endregion

        #region Close

        public override void Close()
        {
            base.Close();
        }

        #endregion

        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);
            StatusIcon.SetStatus(status);
        }

        #region Control Style

        /// <summary>
        /// Wave layout puts the 180-wide label on row 0 across columns 1 to 3. The status icon,
        /// date and unit sit on row 1 in columns 0, 1 and 2.
        /// </summary>
        private void SetWaveStyle()
        {
            Label.Width = 180;
            Grid.SetColumn(Label, 1);
            Grid.SetRow(Label, 0);
            Grid.SetColumnSpan(Label, 3);
            Grid.SetColumn(StatusIcon, 0);
            Grid.SetRow(StatusIcon, 1);
            Grid.SetColumn(Date, 1);
            Grid.SetRow(Date, 1);
            Grid.SetColumn(Unit, 2);
            Grid.SetRow(Unit, 1);
        }

        /// <summary>
        /// Line layout puts everything on row 0: label, icon, date and unit in columns 0 to 3.
        /// </summary>
        private void SetLineStyle()
        {
            Grid.SetColumn(Label, 0);
            Grid.SetRow(Label, 0);
            Grid.SetColumn(StatusIcon, 1);
            Grid.SetRow(StatusIcon, 0);
            Grid.SetColumn(Date, 2);
            Grid.SetRow(Date, 0);
            Grid.SetColumn(Unit, 3);
            Grid.SetRow(Unit, 0);
        }

        /// <summary>
        /// Plain layout hides the label. The icon and date share cell 0,0, and the date spans four
        /// columns.
        /// </summary>
        private void SetPlainStyle()
        {
            Label.Visibility = Visibility.Collapsed;
            Grid.SetColumn(StatusIcon, 0);
            Grid.SetRow(StatusIcon, 0);
            Grid.SetColumn(Date, 0);
            Grid.SetRow(Date, 0);
            Grid.SetColumnSpan(Date,4);
        }
        #endregion

        #region Key Event Handling
        bool _isKeyDown;
        public bool IsControlKeyDown
        {
            get { return _isKeyDown; }
            set { _isKeyDown = value; }
        }

      
        /// <summary>
        /// Ctrl is tracked from the key events themselves, so any other key press clears it. Ctrl+V,
        /// Ctrl+X, Backspace and Delete count as edits.
        /// </summary>
        private void Date_KeyDown(object sender, KeyEventArgs e)
        {
            if (Key.LeftCtrl == e.Key || Key.RightCtrl == e.Key)
            {
                IsControlKeyDown = true;
            }
            else
            {
                IsControlKeyDown = false;
            }

            // The modifiers must equal Control exactly, so Ctrl+Shift+V is not counted as an edit.
            if (Key.V == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                OnDataChanged();
            }

            if (Key.X == e.Key && Keyboard.Modifiers == ModifierKeys.Control)
            {
                OnDataChanged();
            }
            if ((e.Key == System.Windows.Input.Key.Back) || (e.Key == System.Windows.Input.Key.Delete))
            {

                OnDataChanged();

            }
        }

        /// <summary>
        /// Every key release re-checks the entered text against the device value.
        /// </summary>
        private void Date_KeyUp(object sender, KeyEventArgs e)
        {
            UpdateDataitemBackground();
        }

        private void Date_LostFocus(object sender, RoutedEventArgs e)
        {
        
            if (IscalenderOpen != true)
            {
                UpdateDataitemBackground();
            }
           
        }

        private void Date_CalendarClosed(object sender, RoutedEventArgs e)
        {
            IscalenderOpen = false;
            UpdateDataitemBackground();
        }

        private void Date_CalendarOpened(object sender, RoutedEventArgs e)
        {
            IscalenderOpen = true;
            OnDataChanged();     
        }
        /// <summary>
        /// Converts DeviceValue to a DateTime and takes the text before the first space of its
        /// date's culture-formatted string. That text is compared with the picker text. A
        /// difference goes through OnDataChanged; a match sets IsHot directly, and either branch
        /// sets it to true. A DeviceValue that Convert.ToDateTime cannot parse throws
        /// FormatException.
        /// </summary>
        private void UpdateDataitemBackground()
        {
            if (DataItem.DeviceValue!=null)
            {
                DateTime strDateTime = Convert.ToDateTime(DataItem.DeviceValue);
                if (strDateTime.Date.ToString().Split(' ')[0] != Date.Text)
                {
                    OnDataChanged();

                }
                else
                    DataItem.IsHot = true;
            }
        }
        #endregion
        #region Destroy

        /// <summary>
        /// Removal works with a new delegate instance because delegates for the same target and
        /// method compare equal.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            if (disposable)
            {
                MouseEnter -= new MouseEventHandler(ProLinkLineText_MouseEnter);
                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= new PropertyChangedEventHandler(DataItem_PropertyChanged);
                }
            }
            base.Dispose(disposable);
        }

        #endregion

        /// <summary>
        /// Only while the item is hot does a selection become UserValue, so date changes made
        /// outside user editing are not copied. UserValue is formatted with the current culture's
        /// DateTime.ToString.
        /// </summary>
        private void Date_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
        {
            if (DataItem!=null && DataItem.IsHot)
            {
                ProLinkDatePicker datepicker = sender as ProLinkDatePicker;
                if (datepicker != null)
                {
                    if (datepicker.SelectedDate.HasValue)
                    {
                        DateTime value = Convert.ToDateTime(datepicker.SelectedDate.Value);
                        DataItem.UserValue = value.ToString();
                    }
                }
            }
        }
        
    }
    /// <summary>
    /// A DatePicker whose internal text box is exposed through the TextBox field.
    /// </summary>
    public class ProLinkDatePicker : DatePicker
    {
       /// <summary>
       /// Null until OnRender has run at least once.
       /// </summary>
       public System.Windows.Controls.Primitives.DatePickerTextBox TextBox;
       private static readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
       /// <summary>
       /// After each render, reads DatePicker's non-public _textBox field through reflection and
       /// sets the text box's non-public Watermark property. If either member is not found, that
       /// step is skipped, and any exception is logged.
       /// </summary>
       protected override void OnRender(DrawingContext drawingContext)
       {
           base.OnRender(drawingContext);
           try
           {
               System.Reflection.FieldInfo fi = typeof(DatePicker).GetField("_textBox", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
               if (fi != null)
               {
                   TextBox = (System.Windows.Controls.Primitives.DatePickerTextBox)fi.GetValue(this);
                   System.Reflection.PropertyInfo pi = typeof(System.Windows.Controls.Primitives.DatePickerTextBox).GetProperty("Watermark", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                   if (pi != null)
                       pi.SetValue(TextBox, "", null);

               }
           }
           catch (Exception ex)
           {
               log.Error("Exception Captured", ex);
           }
       }


    }
   
}
