using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Underlines a row label only when it contains the localized PressureCompensationFactor text
    /// and IsSensorHasPressureEffect is false. Until Initialize sets ResourceProvider, every label
    /// gets no decoration.
    /// </summary>
    public class SomePropertyToTextDecorationsConverter : IValueConverter
    {
        public IResourceProvider ResourceProvider { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Compares with the localized value for FactorString
            string valueString = value as string;
            if(!string.IsNullOrEmpty(valueString) && ResourceProvider != null)
            {
                if (!valueString.Contains(ResourceProvider.GetString("PressureCompensationFactor")))
                {
                    return new TextDecorationCollection();
                }
                else if (!MCMeterCompensations.IsSensorHasPressureEffect)
                {
                    return TextDecorations.Underline;
                }
            }
            return new TextDecorationCollection();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Uses the same test as the text decoration converter to give the pressure compensation label
    /// a blue foreground. UnsetValue leaves every other label with its default brush.
    /// </summary>
    public class NameToBrushConverter : ProLinkWidgetControl, IValueConverter
    {
        public IResourceProvider ResourceProvider { get; set; }
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            //Compares with the localized value for FactorString
            string valueString = value as string;
            if (!string.IsNullOrEmpty(valueString) && ResourceProvider != null)
            {
                if (!valueString.Contains(ResourceProvider.GetString("PressureCompensationFactor")))
                {
                    return DependencyProperty.UnsetValue;
                }
                else if (!MCMeterCompensations.IsSensorHasPressureEffect)
                {
                    return System.Windows.Media.Brushes.Blue;
                }
            }
            return DependencyProperty.UnsetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Interaction logic for main window MCMeterCompensations.xaml
    /// </summary>
    public partial class MCMeterCompensations : ProLinkWidgetControl
    {
        #region variable

        MCMeterCompensationViewModel _MCMeterCompensationViewModel;

        /// <summary>
        /// This field is static so the converters, which hold no reference to this control, can
        /// read it. Every instance shares it, and the last Initialize decides its value.
        /// </summary>
        public static bool IsSensorHasPressureEffect;

        #endregion

        #region Page Loaded and load widget method

        /// <summary>
        /// Constructor.
        /// </summary>
        public MCMeterCompensations()
        {
            InitializeComponent();

            // subscribe Loaded event for loaded method.
            Loaded += MCMeterCompensations_Loaded;
            // subscribe Unloaded event for unloaded method.
            Unloaded += MCMeterCompensations_Unloaded;
        }

        // <summary>
        // Initializes the widget.
        // </summary>
        public override void Initialize()
        {
            base.Initialize();

            // True only when the read value is exactly 0.0f; any nonzero value, however small,
            // sets it false. It must be set before ApplyLabels, which uses it to decide whether to
            // show the sensor pressure note.
            if (Context.Device.ReadValue<float>("SNS_MF_Press_Effect") == 0.0f)
                IsSensorHasPressureEffect = true;
            else
                IsSensorHasPressureEffect = false;
            // Apply the labels. 
            ApplyLabels();

            //Initialize the view model.
            _MCMeterCompensationViewModel = new MCMeterCompensationViewModel(Context.Device, this);
            this.DataContext = _MCMeterCompensationViewModel;

            // The converters are XAML resources created without a resource provider, and they get
            // one here. FindResource throws if a key is missing, so the null checks only cover a
            // resource of the wrong type.
            SomePropertyToTextDecorationsConverter convertToTextDecoration = this.FindResource("SomePropertyToTextDecorationsConverter") as SomePropertyToTextDecorationsConverter;
            if(convertToTextDecoration!=null)
            {
                convertToTextDecoration.ResourceProvider = Context.ResourceProvider;
            }

            NameToBrushConverter convert = this.FindResource("NameToBrushConverter") as NameToBrushConverter;
            if(convert != null)
            {
                convert.ResourceProvider = Context.ResourceProvider;
            }

            // <summary>
            // Add device to widget subscription.
            // </summary>
            DeviceWidget.Subscribe();
            // <summary>
            // Subscribes for the WidgetSubscription_DeviceSubscriptionEvent, if given item get changed then WidgetSubscription_DeviceSubscriptionEvent event occures.
            // </summary>
            DeviceWidget.WidgetSubscription.DeviceSubscriptionEvent += WidgetSubscription_DeviceSubscriptionEvent;
        }

        /// <summary>
        /// This method is to read the device data when the page opens.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MCMeterCompensations_Loaded(object sender, RoutedEventArgs e)
        {
            // The view model exists only after Initialize. If Loaded comes first, no read happens.
            if (_MCMeterCompensationViewModel != null)
            {
                // <summary>
                // Call MCMeterCompensationViewModel ReadDataFromDevice method to fetch the data from device when page loads.
                // </summary>
                _MCMeterCompensationViewModel.ReadDataFromDevice();
            }
        }

        /// <summary>
        /// Method occures when the page closes.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MCMeterCompensations_Unloaded(object sender, RoutedEventArgs e)
        {
            //UnSubscribe
            if (DeviceWidget != null && DeviceWidget.WidgetSubscription != null)
            {
                // <summary>
                // Remove the handler from the widget subscription.
                // </summary>
                DeviceWidget.WidgetSubscription.DeviceSubscriptionEvent -= WidgetSubscription_DeviceSubscriptionEvent;
            }
           // Both handlers are removed on the first unload. If this instance is loaded again, it
           // neither reads the device nor unsubscribes.
           Loaded -= MCMeterCompensations_Loaded;
           Unloaded -= MCMeterCompensations_Unloaded;
        }

        #endregion

        /// <summary>
        /// This method is called when the given device item gets changed. It passes the changed item collection
        /// to the view model, which updates the grid values.
        /// </summary>
        /// <param name="sender">source object of event</param>
        /// <param name="eventArgs">SubscriptionEvent object.</param>
        private void WidgetSubscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            if (_MCMeterCompensationViewModel != null)
            {
                // Every subscription event is cast to ResultValueItemsEventArgs, so any other
                // event type throws here.
                _MCMeterCompensationViewModel.UpdateDeviceValues(((ResultValueItemsEventArgs)eventArgs).ItemValueResultCollection);
            }
        }


        #region Method(s)

        // <summary>
        // Method is used to apply the labels.
        // </summary>
        private void ApplyLabels()
        {
            FactorString.Header = Context.ResourceProvider.GetString("EmptySpace");
            MassFlow.Header = Context.ResourceProvider.GetString("MCMassFlow");
            VolumnFlow.Header = Context.ResourceProvider.GetString("MCVolumeFlow");
            Density.Header = Context.ResourceProvider.GetString("Density");
            ReadFailureText.Text = Context.ResourceProvider.GetString("ReadFailureOccured");

            if (Context.Device.IsFeatureEnabled("Gas"))
            {
                CompensationFactorText.Text = Context.ResourceProvider.GetString("GasDensityCompensationFactor");
            }
            else if (Context.Device.IsFeatureEnabled("Liquid"))
            {
                CompensationFactorText.Text = Context.ResourceProvider.GetString("LDCompensationFactor");
            }

            //Pressure effect labels
            if (IsSensorHasPressureEffect)
            {
                SensorPressurenote.Text = Context.ResourceProvider.GetString("Pressure_lable");
                SensorPressurenote.Visibility = Visibility.Visible;
            }

            btnMeterCompenOK.Content = Context.ResourceProvider.GetString("ok");
        }


        // delegate is used to update item source to datagrid.
        public delegate void UpdatedataSourceDelegate();

        /// <summary>
        /// Method is used to update the data grid source.
        /// </summary>
        public void UpdateItemSource()
        {
            // Callers may be on any thread. Dispatcher.Invoke reruns this method synchronously on
            // the UI thread.
            if (grdMeteCompensationData.Dispatcher.CheckAccess())
            {
                //update source.
                if ((_MCMeterCompensationViewModel.lstMeterCompensationData == null ||
                     _MCMeterCompensationViewModel.lstMeterCompensationData.Count == 0))
                {
                    // An empty list only hides the grid; ReadFailureText is left visible.
                    grdMeteCompensationData.Visibility = Visibility.Hidden;
                }
                else
                {
                    grdMeteCompensationData.Visibility = Visibility.Visible;
                    ReadFailureText.Visibility = Visibility.Hidden;
                    // Items.Refresh is needed because the same List instance is reassigned and
                    // List<T> raises no change notifications.
                    grdMeteCompensationData.ItemsSource = _MCMeterCompensationViewModel.lstMeterCompensationData;
                    grdMeteCompensationData.Items.Refresh();
                }
            }
            else
            {
                Dispatcher.Invoke(DispatcherPriority.Normal, new UpdatedataSourceDelegate(UpdateItemSource));
            }
        }

        #endregion


        #region Button Events
        // <summary>
        // Button OK Click event close's the window.
        // </summary>
        /// <param name="sender">Instance of the button object.</param>
        /// <param name="e">RoutedEventArgs object.</param>
        private void btnMeterCompenOK_Click(object sender, RoutedEventArgs e)
        {
            //close the widget. 
            OnRequestCloseDeviceWidget();
        }

        #endregion

        /// <summary>
        /// UnselectAll raises SelectionChanged again with no selected item, which
        /// OpenPressureCompensationCalculator ignores. Clearing the selection lets the same row be
        /// clicked again.
        /// </summary>
        private void grdMeteCompensationData_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            OpenPressureCompensationCalculator();
            grdMeteCompensationData.UnselectAll();
        }

        private void OpenPressureCompensationCalculator()
        {
            object selectedItem = grdMeteCompensationData.SelectedItem;
            if (selectedItem != null)
            {
                MeterCompensationData meterCompensationData = selectedItem as MeterCompensationData;
                if (meterCompensationData != null)
                {
                    // The calculator opens only for the pressure compensation row, only when
                    // IsSensorHasPressureEffect is false, and only when the current cell's column
                    // header text is an empty string.
                    if (IsSensorHasPressureEffect == false &&
                        meterCompensationData.FactorStringValue.Contains(Context.ResourceProvider.GetString("PressureCompensationFactor")))
                    {
                        if (grdMeteCompensationData.CurrentCell.Column.Header.ToString().Equals(""))
                        {
                            Context.UseCaseController.LaunchUseCase("MCPressureCompensationCalculator");
                            return;
                        }
                    }
                }
            }
        }
    }
}
