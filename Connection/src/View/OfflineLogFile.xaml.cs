/*
 * A popup view for working offline, with tabs to create a new offline configuration or open an
 * existing one. The constructor resolves the resource provider, initializes the two child
 * configuration views with the container, sets the static OfflineDevice.ResourceProvider and
 * localizes the headers. Closing raises CloseInLinePopupView, and changing tabs refreshes the list
 * of existing configurations. The file also holds a visibility converter and a data record whose
 * static constructor sets the default culture for FrameworkElement.
 */
using Unity;
using ProLink.Core;
using System;
using log4net;
using ProLink.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Commands;
using ProLink.Controls;
using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;
using ProLink.DataEntityLibrary;
using System.Windows;

namespace Connection.View
{
    /// <summary>
    /// Interaction logic for OfflineLogFile.xaml
    /// </summary>
    public partial class OfflineLogFile : UserControl, IInLinePopupView
    {
        public static readonly log4net.ILog log = log4net.LogManager.GetLogger(typeof(OfflineLogFile));
        private const int MAX_COUNT = 10;
        private IUnityContainer _container;
        private IEventAggregator _EventAggregator;
        private IResourceProvider _ResourceProvider;

        public int SelectedDeviceTypeCode { get; set; }
        public int SelectedDeviceVersion { get; set; }

        public OfflineLogFile(IUnityContainer unityContainer, IEventAggregator eventAggregator)
        {
            this._container = unityContainer;
            this._EventAggregator = eventAggregator;
            // Resolved before InitializeComponent, so it is ready when the labels below are set.
            this._ResourceProvider = this._container.Resolve<IResourceProvider>();

            InitializeComponent();

            // The child views come from the XAML, so they can only be initialized after
            // InitializeComponent has created them.
            this.offlineConfigurationView.Initialize(this._container);
            this.offlineConfigurationListView.Initialize(this._container);
            // A static assignment, so every OfflineDevice uses this provider from now on,
            // including those made by other instances.
            OfflineDevice.ResourceProvider = this._ResourceProvider;

            this.txtOfflineDevice.Text = this._ResourceProvider.GetString("ConnectOfflineDevice");
            this.tabItmNewOfflineConfiguraion.Header = _ResourceProvider.GetString("NewOfflineConfig");
            this.tabItemOpenExisting.Header = _ResourceProvider.GetString("OpenConfiguration");
        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            // The event is null when nothing is subscribed, so the close request is dropped in
            // that case.
            if (null != CloseInLinePopupView)
            {
                CloseInLinePopupView();
            }
        }

        public event CloseInLinePopupViewDelegate CloseInLinePopupView;

        private void TabControl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged bubbles up from nested selectors as well as the tabs, so the list
            // is refreshed for those too. The null check covers calls made before the named
            // element is connected.
            if (this.offlineConfigurationListView != null)
            {
                this.offlineConfigurationListView.RefreshList();
            }
        }
    }

    public class TextToVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Returns Visible only when values[0] is true and values[1] is false, and Collapsed
        /// otherwise. For example, (true, false) gives mode false and enale false, so Visible;
        /// (false, false) gives mode true, so Collapsed. Inputs that are not bool fall through to
        /// Visible.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((values[0] is bool) && (values[1] is bool))
            {
                bool mode = !(bool)values[0];
                bool enale = (bool)values[1];
                if (enale || mode)
                    return Visibility.Collapsed;
            }
            return Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public class OfflineData
    {
        public string Name { get; set; }
        public string DeviceType { get; set; }
        public string Version { get; set; }
        public DateTime Created { get; set; }
        public DateTime Updated { get; set; }

        /// <summary>
        /// Runs once, the first time OfflineData is used. It replaces the app-wide default Language
        /// of every FrameworkElement with the current culture's IETF tag, so dates such as Created
        /// and Updated are formatted in the user's culture instead of en-US. Only elements created
        /// afterwards pick up the new default.
        /// </summary>
        static OfflineData()
        {
            var prop = FrameworkElement.LanguageProperty;

            prop.OverrideMetadata(typeof(FrameworkElement),
            new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage
            (System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        public OfflineData(string name, string DeviceType, string Version, DateTime Created, DateTime Updated)
        {
            this.Name = name;
            this.DeviceType = DeviceType;
            this.Version = Version;
            this.Created = Created;
            this.Updated = Updated;
        }
    }
}
