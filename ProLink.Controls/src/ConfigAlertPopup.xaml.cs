/*
 * Shows one alert in a popup window whose data context is the alert, and passes acknowledge and
 * action requests to an alert device widget taken from the view model given to the constructor.
 * The checkbox and button handlers read the alert or action definition from the clicked control's
 * Tag and send an operation name to that widget's ExecuteOperation. The acknowledge checkbox label
 * is set from the alert's Acknowledged flag when it loads, and again when an acknowledge succeeds.
 * Dispose drops the held references and disposes the widget.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.Controls
{
    public partial class ConfigAlertPopupView : Window, IProLinkControl, IProLinkControlEx, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Holds the view model cast to AlertDeviceWidget; it is null when the view model is not of
        /// that type, and the DeviceWidget getter returns it.
        /// </summary>
        private AlertDeviceWidget _AlertDeviceWidget = null;
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        #endregion Private Members

        #region Window Properties
        public Window ParentWindow { get; set; }
        #endregion Properties

        #region IProLinkControl Components
        public IUnityContainer Container { get; set; }

        public IEventAggregator EventAggregator { get; set; }

        public ControlDefinition Definition { get; set; }

        public IDeviceWidget DeviceWidget
        {
            get
            {
                return _AlertDeviceWidget;
            }
            // The setter only writes a log entry and leaves the field unchanged, so DeviceWidget
            // always returns the widget set in the constructor or null after Dispose.
            set
            {
                log.Info("By backend it sets the requested widget info");
            }
        }

        public IDeviceContext Context { get; set; }

        public void Initialize()
        {
            try
            {
                // A missing or failed resource lookup is logged and the window keeps its default
                // icon.
                this.Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("ConfigAlertPopup.xaml.cs :: ConfigAlertPopupView : Initialize() - " + ex.Message);
            }
        }

        public bool Enabled { get; set; }

        public bool Visible { get; set; }

        public bool HideorShowVisibility { get; set; }

        void IProLinkControl.Close()
        {
            this.Close();
        }
        #endregion IProLinkControl Components

        #region Constructor
        public ConfigAlertPopupView(Alert alertinfo, Object viewModel, IResourceProvider _StringProvider, IDeviceContext context)
        {
            InitializeComponent();
            Context = context;
            // Binding and the Loaded handler both read the alert through DataContext.
            this.DataContext = alertinfo;
            _AlertDeviceWidget = viewModel as AlertDeviceWidget;
        }
        #endregion Constructor

        #region Control Events and Delegates
        private void ConfigCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The Alert comes from the checkbox's Tag, not from DataContext, so each checkbox
            // acknowledges the alert it was tagged with.
            CheckBox _HRtCheckBox = (e.OriginalSource as CheckBox);
            (sender as CheckBox).Focus();
            Alert _AlertElement = _HRtCheckBox.Tag as Alert;
            if (_AlertElement != null)
            {
                string _action = _AlertElement.Definition.AcknowledgeItemName.ToString();
                // Only a successful operation disables the checkbox and relabels it; on failure it
                // stays checked and enabled.
                if (this.DeviceWidget.ExecuteOperation(_action))
                {
                    _HRtCheckBox.IsEnabled = false;
                    _HRtCheckBox.Content = Context.ResourceProvider.GetString("Acknowledged");
                }
            }
        }

        private void ConfigchkAcknowledge_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox _HRchkAcknowledge = sender as CheckBox;
            Alert _AlertElemnt = this.DataContext as Alert;
            if (_AlertElemnt != null && _AlertElemnt.Acknowledged)
                _HRchkAcknowledge.Content = Context.ResourceProvider.GetString("Acknowledged");
            else
                _HRchkAcknowledge.Content = Context.ResourceProvider.GetString("Acknowledge");
        }

        private void ConfigAlertButton_Click(object sender, RoutedEventArgs e)
        {
            Button _TempButton = (e.OriginalSource as Button);
            (e.OriginalSource as Button).Focus();
            AlertActionDefinition ActionObj = _TempButton.Tag as AlertActionDefinition;
            string actionName = string.Empty;
            // A button counts as an acknowledge button when its ButtonType equals the localized
            // "Acknowledge" string; it sends the action's Name and is disabled, while any other
            // button sends its Action value.
            if (ActionObj != null && ActionObj.ButtonType != "" && ActionObj.ButtonType == Context.ResourceProvider.GetString("Acknowledge"))
            {
                actionName = ActionObj.Name;
                _TempButton.IsEnabled = false;
            }
            else
            {
                actionName = ActionObj.Action;
            }
            // The window closes before the operation runs, and the operation's result is not
            // checked.
            this.Close();
            this.DeviceWidget.ExecuteOperation(actionName);
        }

        private void ConfigCancelButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
        #endregion Control Events and Delegates

        #region Dispose Methods
        public void Dispose()
        {
            this.Dispose(true);
        }

        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Through the setter this only logs, so the widget is disposed by the explicit
                // step below.
                this.DeviceWidget = null;
                this.Context = null;
                if (_AlertDeviceWidget != null)
                {
                    _AlertDeviceWidget.Dispose();
                    _AlertDeviceWidget = null;
                }
                this.Definition = null;
                this.Container = null;
                this.EventAggregator = null;
            }
        }
        #endregion
    }
}
