using Unity;
using ProLink.Core;
using ProLink.Core.Client;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core.UI;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Interaction logic for MVPreviousResult.xaml
    /// 
    /// Implements the Meter Verification previous results dialog, which displays the Previous Results saved
    /// in the SQL Database for the connected transmtter.
    /// 
    /// Uses data binding to a ViewModel to populate the fields displayed in the Data Grid.
    /// </summary>
    public partial class MVPreviousResult : Window
    {
        /// <summary>
        /// The window keeps the device, container and DB context for its own lifetime, and nothing
        /// here disposes of them.
        /// </summary>
        private ClientNDDADevice _Device;
        IUnityContainer _container = null;
        IResourceProvider ResourceProvider;
        private MeterVerificationContext _dbContext;
        /// <summary>
        /// data object to store NDDA intrested device data
        /// </summary>
        private MVDeviceData _DeviceInfo;


        private MVPreviousReportInfoViewModel _DataModel;

        /// <summary>
        /// unityContainer may be null. In that case ResourceProvider stays unset, and Applylabels
        /// then throws a NullReferenceException.
        /// </summary>
        public MVPreviousResult(IUnityContainer unityContainer, ClientNDDADevice device, MVDeviceData deviceData, IDeviceContext context)
        {
            InitializeComponent();
            // Initialize member variables
            _container = unityContainer;
            _Device = device;
            _DeviceInfo = deviceData;
            // Open the DB context
            _dbContext = new MeterVerificationContext();  
            if (_container != null)
            {
                ResourceProvider = _container.Resolve<IResourceProvider>();
            }
            // Apply labels to fields
            Applylabels();

            // Set up resource values on converters for text display
            ResultConverter ResultConvertorResource = this.FindResource("ResultConverter") as ResultConverter;
            if (ResultConvertorResource != null)
            {
                ResultConvertorResource.ResourceProvider = ResourceProvider;
            }
            TestNameConverter convertResource = this.FindResource("TestNameConverter") as TestNameConverter;
            if (convertResource != null)
            {
                convertResource.ResourceProvider = ResourceProvider;
            }

            // Create and set up the window data grid context with the report grid data
            _DataModel = new MVPreviousReportInfoViewModel(_Device, _dbContext, _DeviceInfo);
            // A constructor call never returns null, so execution always reaches the DataContext
            // assignment.
            if (_DataModel == null)
                return;

            this.DataContext = _DataModel;
            
            // The cast requires dataSets to be enumerable; a type that isn't will throw an
            // InvalidCastException at this point.
            GrdPreviousReports.ItemsSource = (System.Collections.IEnumerable)_DataModel.dataSets;
        }

        /// <summary>
        /// Apply the lables to the displayed fields so that they can be setup for language types
        /// </summary>
        private void Applylabels()
        {
            // GetString receives resource keys, not display text, so renaming these keys breaks
            // the column headings.
            DateTimeColumn.Header = ResourceProvider.GetString("DateTime");
            TestNameColumn.Header = ResourceProvider.GetString("TestName");
            ResultColumn.Header = ResourceProvider.GetString("Result");
            MvRunNumberColumn.Header = ResourceProvider.GetString("RunNumber");
            
        }

    }
}
