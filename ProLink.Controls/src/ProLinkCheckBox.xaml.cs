/*
 * Shows a device data item as a WPF check box with a text label beside it. A toggle made by the
 * user, whether on the box or on the text, records the user value. The value then either stays
 * highlighted until it matches the device value, or, with AutoWrite or IsDefault, is written to
 * the device at once. Initialize gets the bindable data item from the device widget and makes it
 * the DataContext. It then resolves the label, applies size, margin, visibility and enable rules,
 * and subscribes to data item changes and language changes. Device updates arrive through
 * SetDataItemChecked or through PropertyChanged handled on the UI thread, and the public setters
 * marshal to the dispatcher when called from other threads.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows.Threading;
using System.ComponentModel;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for ProLinkCheckBox.xaml
    /// </summary>
    public partial class ProLinkCheckBox : ProLinkDataControl
    {
         /// <summary>
         /// Unlike DateControl's logger, this one is per instance.
         /// </summary>
         private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// True only while SetDataItemChecked runs. OnDataChanged checks it so that a value
        /// received from the device is not written back.
        /// </summary>
        private bool settingFromDevice;

        #region Constructor
        public ProLinkCheckBox()
        {
            InitializeComponent();

            checkbox.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(checkbox_PreviewMouseMove);
            // Checked and Unchecked both go to OnDataChanged, so any change to IsChecked counts as
            // an edit, including one made in code.
            checkbox.Checked += new RoutedEventHandler(ProLinkCheckBox_Checked);
            checkbox.Unchecked += new RoutedEventHandler(ProLinkCheckBox_Unchecked);

            // Clicking the text toggles the box, as clicking the box itself does.
            txtblock.PreviewMouseLeftButtonDown += new System.Windows.Input.MouseButtonEventHandler(txtblock_PreviewMouseLeftButtonDown);
            txtblock.PreviewMouseMove += new System.Windows.Input.MouseEventHandler(txtblock_PreviewMouseMove);
        }

        #endregion

        #region Event Handler

        /// <summary>
        /// Nothing is shown when Description is blank. Otherwise the help text is shown, and the
        /// label falls back to HelpLabel when Label is blank.
        /// </summary>
        void txtblock_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Definition.Description) == false)
            {
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
                if (string.IsNullOrWhiteSpace(Definition.Label) == false)
                {
                    DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
                }
                else
                {
                    if (!string.IsNullOrWhiteSpace(Definition.HelpLabel))
                    {
                        DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.HelpLabel));
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same help and label rules for the box as for the text.
        /// </summary>
        void checkbox_PreviewMouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(Definition.Description) == false)
            {
                DeviceWidget.ShowControlHelp(DeviceWidget.ResourceProvider.GetString(Definition.Description));
                if (string.IsNullOrWhiteSpace(Definition.Label) == false)
                {
                    DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.Label));
                }
                else
                {
                   if(!string.IsNullOrWhiteSpace(Definition.HelpLabel))
                  {
                    DeviceWidget.ShowControlLabel(DeviceWidget.ResourceProvider.GetString(Definition.HelpLabel));
                  }
                }
            }
        }

        void txtblock_PreviewMouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            //If the isEnabled check is not done,Clicking on the grid changes the state of the CheckBox,
            //which essentially means you could change its state when disabled 
            if (checkbox.IsEnabled)
            {
                // Setting IsChecked raises Checked or Unchecked, so a click on the text takes the
                // same path to OnDataChanged as a click on the box.
                if (checkbox.IsChecked == true)
                {
                    checkbox.IsChecked = false;
                }
                else
                {
                    checkbox.IsChecked = true;
                }
            }
        }

        /// <summary>
        /// Processes checkbox unchecked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ProLinkCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        /// <summary>
        /// Processes Checkbox Checked event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void ProLinkCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        #endregion

        #region Culture

        /// <summary>
        /// Re-reads the label text for the new culture.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
            base.OnCultureChanged(culture);
            txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
        }
        #endregion

        #region Data Item

        public DataItem DataItem { get; set; }

        private delegate void SetDataItemCheckedDelegate(bool value);
        /// <summary>
        /// Set Checkbox status
        /// </summary>
        /// <param name="value"></param>
        public void SetDataItemChecked(bool value)
        {
            // When called off the UI thread, the call is re-entered on the UI thread through a
            // synchronous Invoke.
            if (this.Dispatcher.CheckAccess())
            {
                // Must be set before IsChecked changes, because the Checked or Unchecked event
                // runs OnDataChanged synchronously. The finally block clears it even if an
                // assignment throws.
                settingFromDevice = true;
                try
                {
                    // DeviceValue and Value are set to the same value before the box changes.
                    // OnDataChanged's comparison then finds them equal and clears any highlight.
                    DataItem.DeviceValue = value;
                    DataItem.Checked = value;
                    DataItem.Value = value;
                    checkbox.IsChecked = value;
                }
                finally
                {
                    settingFromDevice = false;
                }
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemCheckedDelegate(SetDataItemChecked), value);
            }
        }

        private delegate void SetDataItemEnabledDelegate(bool value);
        /// <summary>
        /// Set checkbox enable/dissable
        /// </summary>
        /// <param name="value"></param>
        public void SetDataItemEnabled(bool value)
        {
            // Marshals to the UI thread, as SetDataItemChecked does.
            if (this.Dispatcher.CheckAccess())
            {
                checkbox.IsEnabled = value;
                DataItem.Enabled = value;
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemEnabledDelegate(SetDataItemEnabled), value);
            }
        }

        /// <summary>
        /// Set Default value of checkbox
        /// </summary>
        public bool DefaultValue { get; set; }

        #endregion

        #region Initialization
        /// <summary>
        /// Initialised the Checkbox with data item definition
        /// </summary>
        public override void Initialize()
        {
            // OnDataChanged reads the data item back through DataContext, so this assignment must
            // stay in place.
            DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.DataItem);
            this.DataContext = DataItem;
            
            // The device's dynamic label replaces Definition.Label before it is looked up as a
            // resource key.
            if (Definition.useDynamicLabel)
            {
                DataItemDefinition dataItemDefinition = Context.Device.GetDataItemDefinition(Definition.Name);
                if (!String.IsNullOrEmpty(dataItemDefinition.DynamicLabel))
                {
                    Definition.Label = Context.Device.GetDynamicLabel(dataItemDefinition.DynamicLabel);
                }
            }

            txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
            
            // If the box was unchecked, this raises Checked, so OnDataChanged runs during
            // Initialize. Because IsDefault takes the immediate branch, it can write to the
            // device.
            if (Definition.IsDefault)
            {
                checkbox.IsChecked = true;
            }

            if (Definition.Width != -1)
            {
                this.Width = (double)Definition.Width;
                txtblock.Width = (double)Definition.Width;
            }
            // Definition must be a CheckBoxDefinition here. Otherwise def is null and reading
            // Margin throws.
            var def = Definition as CheckBoxDefinition;
            if (string.IsNullOrWhiteSpace(def.Margin) == false)
            {
                var strArray = def.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                this.Margin = new Thickness(Convert.ToDouble(strArray[0]), Convert.ToDouble(strArray[1]), Convert.ToDouble(strArray[2]), Convert.ToDouble(strArray[3]));
            }
            
            // Attached only after the initial state above is set, so those earlier changes are not
            // handled here.
            DataItem.PropertyChanged += new PropertyChangedEventHandler(DataItem_PropertyChanged);
            checkbox.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            txtblock.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;
            StatusIcon.Visibility = Definition.Visible ? Visibility.Visible : Visibility.Collapsed;

            // When the IncludeIf feature set does not match the device, the control is disabled
            // whatever Definition.Enabled says.
            if (!String.IsNullOrWhiteSpace(Definition.IncludeIf) && !Context.Device.IsFeatureSetMatch(Definition.IncludeIf))
            {
                IsEnabled = false;
                checkbox.IsEnabled = false;
                txtblock.IsEnabled = false;
            }
            else
            {
            IsEnabled = Definition.Enabled;
            checkbox.IsEnabled = Definition.Enabled;
            txtblock.IsEnabled = Definition.Enabled;
            IsEnabled = Definition.Enabled;
            }
            // This assignment overrides the StatusIcon visibility set from Definition.Visible
            // above, so the icon follows Enabled.
            StatusIcon.Visibility = Definition.Enabled ? Visibility.Visible : Visibility.Collapsed;
            // Dispose removes this handler.
            Context.ResourceProvider.LanguageChanged += new Core.LanguageChangedDelegate(ResourceProvider_LanguageChanged);
        }

        #endregion

        void ResourceProvider_LanguageChanged(string culture)
        {
            txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
        }

        /// <summary>
        /// Removes the language handler before the base Dispose, so the handler cannot run after
        /// that.
        /// </summary>
        protected override void Dispose(bool disposable)
        {
            // The language handler reads Definition, which the base Dispose clears.
            if (disposable && Context != null && Context.ResourceProvider != null)
                Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
            base.Dispose(disposable);
        }

        #region Process Properties

        /// <summary>
        /// Runs the handler synchronously on the UI thread and logs any exception it throws.
        /// </summary>
        void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                Dispatcher.Invoke(new PropertyChangedEventHandler(ProcessPropertyChanged), new object[] { sender, e });
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }
        /// <summary>
        /// Notifications from anything other than a DataItem are ignored.
        /// </summary>
        void ProcessPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            DataItem dataItem = sender as DataItem;
            if (dataItem == null)
            {
                return;
            }
            // If this changes IsChecked, Checked or Unchecked fires, and OnDataChanged runs as it
            // would for a user click.
            if ((e.PropertyName == "Value" && DataItem.Value != null))
            {
                DataItem.Checked=Convert.ToBoolean(DataItem.Value);
                checkbox.IsChecked = DataItem.Checked;

            }
            // The control's visibility follows the item whenever IsHot changes. The highlight is
            // cleared when the item stops being hot.
            if (e.PropertyName == "IsHot")
            {
                Visible = dataItem.Visible;
                if (!DataItem.IsHot)
                    SetBackgroundempty();
            }

            // The dynamic label is re-resolved on every property notification, whatever property
            // changed.
            if (Definition.useDynamicLabel)
            {
                DataItemDefinition dataItemDefinition = Context.Device.GetDataItemDefinition(Definition.Name);
                if (!String.IsNullOrEmpty(dataItemDefinition.DynamicLabel))
                {
                    Definition.Label = Context.Device.GetDynamicLabel(dataItemDefinition.DynamicLabel);
                }
                txtblock.Text = Context.ResourceProvider.GetString(Definition.Label);
            }
        }

        /// <summary>
        /// Processes On data changed
        /// </summary>
        void OnDataChanged()
        {
            DataItem dataItem = DataContext as DataItem;
            if (dataItem != null)
            {
                dataItem.SetUserValue(checkbox.IsChecked.Value);
                dataItem.Checked = checkbox.IsChecked.Value;
                // In pending mode, DeviceValue and Value are compared as booleans, with null
                // giving false. For example, DeviceValue false and Value true gives a yellow label
                // and the Waiting icon. Both false clears the highlight and sets Valid.
                if (!(Definition as CheckBoxDefinition).AutoWrite && !Definition.IsDefault)
                {
                    if (Convert.ToBoolean(DataItem.DeviceValue) != Convert.ToBoolean(DataItem.Value))
                    {
                        dataItem.IsHot = true;
                        DataItem.IsHot = true;
                        txtblock.Background = new SolidColorBrush(Colors.Yellow);
                        StatusIcon.SetStatus(IOStatus.Waiting);
                    }
                    else
                    {
                        dataItem.IsHot = false;
                        DataItem.IsHot = false;
                        txtblock.Background = null;
                        StatusIcon.SetStatus(IOStatus.Valid);

                    }
                }
                else
                {
                    // With AutoWrite on, or for an IsDefault item, the highlight is always cleared
                    // and the value is sent at once. Items whose source is "Screen" are never
                    // written to the device, nor are values that were just set from the device.
                    dataItem.IsHot = false;
                    DataItem.IsHot = false;
                    txtblock.Background = null;
                    StatusIcon.SetStatus(IOStatus.Valid);
                    if (DataItem.Definition.Source.ToString() != "Screen" && !settingFromDevice)
                    {
                        this.Context.Device.Write(DataItem.Definition.Name, DataItem.Value);
                    }
                }
            }
        }

        #endregion

        #region set status

        /// <summary>
        /// Clears the text highlight and sets the Valid icon, marshalling to the UI thread when
        /// needed.
        /// </summary>
        private delegate void SetBackgroundemptyDelegate();
        /// <summary>
        /// Sets CheckBox Backgroud color to empty
        /// </summary>
        public void SetBackgroundempty()
        {
            if (this.Dispatcher.CheckAccess())
            {
                txtblock.Background = null;
                StatusIcon.SetStatus(IOStatus.Valid);
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetBackgroundemptyDelegate(SetBackgroundempty));
            }

        }
        /// <summary>
        /// Sets the status icon on the UI thread, invoking synchronously when called from another
        /// thread.
        /// </summary>
        private delegate void SetSetStatusIconDelegate(IOStatus status);
        /// <summary>
        /// Sets CheckBox Status Icon
        /// </summary>
        /// <param name="status"></param>
        public void SetStatusIcon(IOStatus status)
        {
            if (this.Dispatcher.CheckAccess())
            {
                StatusIcon.SetStatus(status);
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetSetStatusIconDelegate(SetStatusIcon), status);
            }
        }
        
        #endregion
    }
}
