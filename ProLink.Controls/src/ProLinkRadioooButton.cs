/*
 * A radio button bound to a device data item. Initialize needs Definition, DeviceWidget and
 * Context to be set first. It fetches the item, makes it the DataContext, and applies the label,
 * width, margin and state from the definition. Each check or uncheck copies the button state into
 * the item, and changes to the item's Value flow back into its Checked flag. Setters that touch
 * visual state run on the UI thread through the Dispatcher, and Dispose removes the event
 * subscriptions.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

using System.Windows.Threading;
namespace ProLink.Controls
{
    public class ProLinkRadioooButton : RadioButton, IProLinkControl, IProLinkDataControl, IProLinkControlEx, ILocalizable
    {
        public bool _Enabled;
        public bool _Visible;
        #region IProLinkControl Members

        public IUnityContainer Container { get; set; }

        public Microsoft.Practices.Composite.Events.IEventAggregator EventAggregator { get; set; }

        #endregion
        StackPanel panel= new StackPanel();
        public ProLinkRadioooButton() {
            
            this.Checked += new RoutedEventHandler(ProLinkRadioButton_Checked);
            this.Unchecked += new RoutedEventHandler(ProLinkRadioButton_Unchecked);
        }

        void ProLinkRadioButton_Unchecked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        void ProLinkRadioButton_Checked(object sender, RoutedEventArgs e)
        {
            OnDataChanged();
        }

        #region IProLinkDataControl Members

        public DataItem DataItem { get; set; }
        
        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget { get; set; }

        public IDeviceContext Context { get; set; }

        public bool Enabled
        {
            get { return _Enabled; }
            set
            {
                _Enabled=value;
                // Invoke runs synchronously, so a caller on a worker thread waits until IsEnabled
                // has changed. The getter returns the stored field without going through the
                // Dispatcher.
                this.Dispatcher.Invoke((Action)(() =>
                {
                this.IsEnabled = value;
                }));
            }
        }

        public bool Visible {
            get
            {
                return _Visible;
            }
            set
            {
                _Visible = value;

                this.Dispatcher.Invoke((Action)(() =>
                {
                // A false value collapses the control, so it also gives up its layout space.
                this.Visibility = value ? Visibility.Visible : Visibility.Collapsed;
                }));
            }
        }
        
        public void SetDataItemChecked(bool value)
        {
            // On the UI thread the button and the data item are updated directly. From any other
            // thread the method queues itself on the Dispatcher with the same value and waits, and
            // that second call takes the direct branch.
            if (this.Dispatcher.CheckAccess())
            {
                this.IsChecked = value;
                DataItem.Checked = value;
                DataItem.Value = value;

                return;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemCheckedDelegate(SetDataItemChecked), value);

        }
        public void SetDataItemEnabled(bool value)
        {
            if (this.Dispatcher.CheckAccess())
            {

                // Going through the Enabled property also sets IsEnabled on the UI thread.
                Enabled = value;
                DataItem.Enabled = value;

                return;
            }
            this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetDataItemEnabledDelegate(SetDataItemEnabled), value);
        }
        private delegate void SetDataItemCheckedDelegate(bool value);
        private delegate void SetDataItemEnabledDelegate(bool value);

        public bool DefaultValue { get; set; }

        #endregion

        /// <summary>
        /// If the Control has different Subpages where some of them have control visibility = false
        /// then such control will be hidden after calling HideorShowVisiblity() call
        /// </summary>
        public bool HideorShowVisibility { get; set; }

        #region IProLinkDataControl Members

        public void Initialize()
        {
            DataItem = DeviceWidget.GetOrCreateBindableDataItem(Definition.DataItem);

            this.DataContext = DataItem;
            this.Content = Context.ResourceProvider.GetString(Definition.Label);
            // Setting IsChecked here raises Checked, so OnDataChanged writes true into the item at
            // once; that works only because DataContext was set just above.
            if (Definition.IsDefault)
            {
                this.IsChecked = true;
            }
            // A width of -1 leaves the width unset, so layout sizes the control.
            if (Definition.Width != -1)
            {
                this.Width = Definition.Width;
            }

           RadioButtonDefinition test = Definition as RadioButtonDefinition;
                // Margin is read as four comma-separated numbers in left, top, right, bottom
                // order. For example, "2,4,2,4" gives 2 on each side and 4 above and below.
                if (!string.IsNullOrWhiteSpace(test.Margin))
                {
                    string[] margins = test.Margin.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
                    this.Margin = new System.Windows.Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
                
            }
            DataItem.PropertyChanged += DataItem_PropertyChanged;

            // Only a true flag is applied here and for Enabled below; a false value in the
            // definition leaves the current state as it is.
            if (Definition.Visible)
            {
                this.Visible=Definition.Visible;
            }
            if (!string.IsNullOrWhiteSpace(Definition.IncludeIf) || Context.Device.IsFeatureSetMatch(Definition.IncludeIf))   //check for device capability
            {
                this.IsEnabled = false;
            }
            if (Definition.Enabled)
            {
                this.IsEnabled = Definition.Enabled;
            }
        }
        #endregion

        void DataItem_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Any non-null Value becomes a bool: true or 1 gives Checked true, and 0 gives false.
            // A null Value leaves Checked unchanged.
            if (e.PropertyName == "Value" && DataItem.Value!=null)
            {
                DataItem.Checked = Convert.ToBoolean(DataItem.Value);
            }   
        }

        private void OnDataChanged()
        {
            // The item is read from DataContext, so a check that happens before Initialize sets it
            // changes nothing.
            DataItem dataItem = this.DataContext as DataItem;
            if (dataItem != null)
            {                
                dataItem.Value = this.IsChecked.Value;
                dataItem.UserValue = this.IsChecked.Value;
                dataItem.Checked = this.IsChecked.Value;
                // When AutoWrite is off, the item is also marked IsHot.
                if (!Definition.AutoWrite)
                {
                    dataItem.IsHot = true;
                }
            }
        }

        public void Close()
        {
            Context.Device.RemoveControl(DeviceWidget);
        }

        public void Dispose()
        {
            this.Checked -= ProLinkRadioButton_Checked;
            this.Unchecked -= ProLinkRadioButton_Unchecked;
            // DataItem is null if Initialize never ran, and then no PropertyChanged handler was
            // added.
            if (DataItem != null)
                DataItem.PropertyChanged -= DataItem_PropertyChanged;
        }

        #region ILocalizable members

        public void OnCultureChanged(string culture)
        {
        }

        #endregion
    }
}
