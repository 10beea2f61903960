using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using MahApps.Metro.Controls;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    /// <summary>
    ///  TimeControl User./UserControl for Data Entry Panel
    /// to Display the Time  in hh:mm:ss format for 12 Hours with am/pm and for 24 hours time format
    /// </summary>
    public partial class TimeControl : ProLinkDataControl
    {
        #region "Private Fields"

        /// <summary>
        /// Gets the log.
        /// </summary>
        /// <value>The log.</value>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Private filed for Handle Binding for timepicker control text.
        /// </summary>
        private string _TimePickerDate;

        /// <summary>
        /// Initializes a new instance of the <see cref="TimeControl"/> class.
        /// </summary>
        public TimeControl()
        {
            // Required to initialize variables
            InitializeComponent();
            // Typing into the picker marks the value as unsaved before the picked time is
            // committed, so the yellow highlight appears as soon as the user edits.
            dtTime.PreviewTextInput += OnPreviewTextInput;
            // A picked time is pushed to the data item as a user value; this handler and the one
            // above are removed again in Dispose.
            dtTime.SelectedDateTimeChanged += dtTime_ValueChanged;
        }

        /// <summary>
        /// Used for Finding CheckBox Edit Dataitem is over or not if over then change Dataitem Descciprion
        /// </summary>
        /// <value>
        ///  <c>true</c> if over CheckBox; otherwise, <c>false</c>.
        /// </value>
        public bool CheckIfEnabled
        {
            get { return _CheckIfEnabled; }
            set
            {
                // The field is stored before the brushes are set, so a later IsHot change can read
                // it and skip the yellow highlight while the control is greyed out.
                _CheckIfEnabled = value;

                if (_CheckIfEnabled == false)
                {
                    dtTime.Background = Brushes.LightGray;
                    TimePickerGrid.Background = Brushes.LightGray;
                }
                else
                {
                    dtTime.Background = Brushes.White;
                    TimePickerGrid.Background = Brushes.White;
                }

                // Raising TimePickerDate makes the picker re-read its binding after the enabled
                // state changes.
                OnPropertyChanged("TimePickerDate");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the control key is down.
        /// </summary>
        public bool IsControlKeyDown { get; set; }

        /// <summary>
        /// Used for record estimated Differance and identify control is enabled or disable
        /// </summary>
        private bool _CheckIfEnabled = true;

        #endregion

        ///<summary>
        /// Gets or sets the time pattern dictionary.
        /// </summary>
        /// <value>The time pattern dictionary.</value>
        private Dictionary<string, int> TimepatternDic = new Dictionary<string, int>();

        #region "Override Methods"

        /// <summary>
        /// culture change
        /// </summary>
        /// <param name="culture"></param>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            ApplyLabels();  //calling label to bind device text to UI
        }

        /// <summary>
        /// This method is used for Initializing the Control on Device change
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Order matters: the more specific definition types are tested before DateDefinition,
            // so a Wave or Line definition is not treated as Plain.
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

            // A width of -1 means no explicit width, and the control keeps its layout size.
            if (Definition.Width != -1)
            {
                Width = Definition.Width;
            }

            if (!string.IsNullOrEmpty(Definition.Description))
            {
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
            }

            // Only a false Enabled is copied, so a true definition never overrides an Enabled
            // value set elsewhere.
            if (Definition.Enabled != true)
            {
                Enabled = Definition.Enabled;
            }

            ApplyControlState();

            // Override the data context to bind to the datatimepicker  properties
            DataContext = this;

            // The data context is switched to this control before the data item is watched, so the
            // TimePickerDate binding resolves against this class rather than the inherited
            // context.
            if (DataItem != null)
            {
                // databind to data item for text
                DataItem.PropertyChanged += DataItem_PropertyChanged;
            }

            MouseEnter += ProLinkLineText_MouseEnter;

            CultureInfo Culture = Thread.CurrentThread.CurrentCulture;

            if (Culture != null)
            {
                // Only the historical files grid uses the thread culture; every other widget gets
                // the fixed cs-CZ culture, which fixes how the picker formats and parses times
                // there.
                if (DeviceWidget.Name == "HistoricalFilesPropertyGridWidget")
                {
                    dtTime.Culture = Culture;
                }
                else
                {
                    CultureInfo CSCulture = new CultureInfo("cs-CZ");
                    dtTime.Culture = CSCulture;  
                }
            }

            // The device is cast to the concrete Device type, so a different IDevice
            // implementation makes this line throw.
            NDDADataItemDefinition NDDADefinition = ((ProLink.Core.Device)DeviceWidget.Device).NDDADeviceConfiguration.GetDataItemTag(Definition.DataItem);
            if (NDDADefinition != null)
            {
                if (Context != null)
                {
                    // The operator-login flag only applies when that feature is enabled; otherwise
                    // CheckIfEnabled keeps its default of true.
                    if (Context.Device.IsFeatureEnabled("IsOperatorLoggedIn"))
                    {
                        CheckIfEnabled = NDDADefinition.IsOperatorlogInFieldVisible;
                    }
                }
            }
        }

        private void ProLinkLineText_MouseEnter(object sender, MouseEventArgs e)
        {
            // Help and label text can only be shown once a definition is assigned.
            if (Definition == null)
                return;

            if (sender == this)
            {
                DeviceWidget.ShowControlHelp(this.DeviceWidget.ResourceProvider.GetString(this.Definition.Description));
                DeviceWidget.ShowControlLabel(this.DeviceWidget.ResourceProvider.GetString(this.Definition.Label));
            }
        }

        /// <summary>
        /// handling property change event  of data controls
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e"> array of events</param>
        private void DataItem_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

            try
            {
                // Data items may raise changes off the UI thread, so work that touches brushes and
                // bindings is marshalled to the dispatcher synchronously.
                Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), sender, e);
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// When the time changes, raises events to propogate the change
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">property changed event args for event</param>
        private void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // The hot highlight is skipped while the field is disabled, so a greyed-out field
                // never turns yellow.
                if (e.PropertyName == "IsHot")
                {
                    if (CheckIfEnabled == true)
                    {
                        if (DataItem.IsHot)
                        {
                            dtTime.Background = Brushes.Yellow;
                            TimePickerGrid.Background = Brushes.Yellow;
                        }
                        else
                        {
                            dtTime.Background = Brushes.White;
                            TimePickerGrid.Background = Brushes.White;
                        }
                    }
                }

                if (e.PropertyName == "Value")
                {
                    // The time is formatted as HH:mm:ss to drop milliseconds, so for example
                    // 14:05:09.812 shows as 14:05:09.
                    var valueTime = Convert.ToDateTime(DataItem.Value);
                    var time = string.Format("{0:HH:mm:ss}", valueTime);  // for trim milliseconds
                    TimePickerDate = time;
                    // The unformatted value is passed on for comparison, but only its hour, minute
                    // and second are compared.
                    DateTime tempDateTime = Convert.ToDateTime(DataItem.Value);
                    UpdateDataitemBackground(tempDateTime);
                }
            }
            catch (Exception ex)
            {
                // Any conversion failure, such as a Value that is not a date, is logged and the
                // picker keeps its previous text.
                log.Error("Exception captured in TimeControl::  ProcessPropertyChanged(): " + ex.Message);
            }
        }

        /// <summary>
        /// Gets or sets the time picker date.
        /// </summary>
        /// <value>The time picker date.</value>
        public string TimePickerDate
        {
            get
            {
                return _TimePickerDate;
            }

            set
            {
                // The property-changed notification is raised on every set, even when the value is
                // unchanged.
                _TimePickerDate = value;
                OnPropertyChanged("TimePickerDate");
            }
        }

        /// <summary>
        /// Updates the dataitem background.
        /// </summary>
        /// <param name="Datetime">The datetime.</param>
        private void UpdateDataitemBackground(DateTime Datetime)
        {
            // With no device value nothing is compared, and the hot state is left as it was.
            if (DataItem.DeviceValue != null)
            {
                var deviceTime = Convert.ToDateTime(DataItem.DeviceValue);
                // Only hour, minute and second are compared, so a difference in date or
                // milliseconds alone does not mark the value as changed.
                if (deviceTime.Hour != Datetime.Hour || deviceTime.Minute != Datetime.Minute || deviceTime.Second != Datetime.Second)
                {
                    OnDataChanged();
                }
                else
                {
                    // A match with the device clears the hot flag, which removes the yellow
                    // highlight through ProcessPropertyChanged.
                    DataItem.IsHot = false;
                }
            }
        }

        /// <summary>
        /// raising the property changed event
        /// </summary>
        private void OnDataChanged()
        {
            if (DataItem != null)
            {
                // The grid turns yellow here directly, whatever CheckIfEnabled says.
                TimePickerGrid.Background = Brushes.Yellow;
                DataItem.IsHot = true;  // mark as hot
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// methods to set the status of the control.
        /// </summary>
        /// <param name="status">IOstatus for the indicating data item status</param>
        public override void SetStatus(IOStatus status)
        {
            base.SetStatus(status);

            StatusIcon.SetStatus(status);
        }

        #endregion

        #region Ui Events

        /// <summary>
        /// TextChanged method for  value changed of control
        /// </summary>
        /// <param name="sender">sender as object</param>
        /// <param name="e">RoutedPropertyChangedEventArgs[DateTime?]</param>
        private void OnTextChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e)
        {
            if (DataItem.IsHot)
            {
                StatusIcon.SetStatus(IOStatus.OutBound);
            }
            else
            {
                StatusIcon.SetStatus(IOStatus.Success);
            }
        }

        #endregion

        #region IDisposable Methods

        /// <summary>
        /// Dispose the control resources
        /// </summary>
        /// <param name="isDisposable">true for dispose</param>
        protected override void Dispose(bool isDisposable)
        {
            // Event handlers are removed only on an explicit dispose, so the picker stops pushing
            // values into a data item that is still alive.
            if (isDisposable)
            {
                if (TimepatternDic != null)
                {
                    TimepatternDic.Clear();
                    TimepatternDic = null;
                }

                this.MouseEnter -= ProLinkLineText_MouseEnter;
                if (DataItem != null)
                {
                    DataItem.PropertyChanged -= DataItem_PropertyChanged;
                }
                dtTime.PreviewTextInput -= OnPreviewTextInput;
                dtTime.SelectedDateTimeChanged -= dtTime_ValueChanged;
            }

            base.Dispose(isDisposable);
        }

        /// <summary>
        /// TextInput method for  value changed of control
        /// </summary>
        /// <param name="sender">sender as object</param>
        /// <param name="e">TextCompositionEventArgs</param>
        private void dtTime_TextInput(object sender, TextCompositionEventArgs e)
        {
            if (DataItem.IsHot)
            {
                StatusIcon.SetStatus(IOStatus.OutBound);
            }
            else
            {
                StatusIcon.SetStatus(IOStatus.Success);
            }
        }

        #endregion

        private void dtTime_ValueChanged(object sender, RoutedPropertyChangedEventArgs<DateTime?> e)
        {
            try
            {
                TimePicker timePicker = sender as TimePicker;
                // The picker reports null when its text is cleared, and a null time is never
                // written to the data item.
                if (timePicker.SelectedDateTime != null)
                {
                    var time = timePicker.SelectedDateTime.HasValue ? timePicker.SelectedDateTime : null;
                    if (time != null)
                    {
                        // The time is passed as its string form in the current culture, including
                        // the date part of the DateTime.
                        var t = time.Value.ToString();
                        if (!string.IsNullOrEmpty(t))
                        {
                            // To Check if the device value is not null and then update the Data Item value
                            if (DataItem != null && DataItem.DeviceValue != null)
                            {
                                DataItem.SetUserValue(t);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception at TimeControl::dtTime_ValueChanged()", ex);
            }
        }

        private void OnPreviewTextInput(object sender, TextCompositionEventArgs e)
        {
            TimePicker timePicker = sender as TimePicker;
            // A read-only picker can still raise text input, so the read-only check keeps such
            // input from marking the value hot.
            if (!timePicker.IsReadOnly)
            {
                OnDataChanged();
            }
        }
    }
}
