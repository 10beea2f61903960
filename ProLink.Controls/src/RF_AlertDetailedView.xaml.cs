/*
 * Shows the details of one alert: title, description, resolution text, an optional image and a row
 * of action buttons. The first constructor fills only the description from a control definition
 * and collapses the title and resolution parts. The second constructor takes an Alert, fills every
 * label and the image through Initialize(Alert), binds the alert as DataContext and, for a
 * dashboard widget view model, lists translated action buttons. Clicking a button sends an action
 * string to that widget and closes the view. Dispose drops the held references and unhooks the
 * Loaded and Initialized handlers.
 */
using NLog;
using System;
using System.Windows.Controls;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Events;
using Unity;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;
using System.Windows.Threading;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for RF_AlertDetailedView.xaml
    /// </summary>
    public partial class RF_AlertDetailedView : IProLinkControlEx
    {
        /// <summary>
        /// One logger shared by every instance of this view.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Set only by the second constructor, when the view model is an
        /// AlertDashboardDeviceWidget; lstButton_Click sends the chosen action through it.
        /// </summary>
        private AlertDashboardDeviceWidget _AlertDeviceWidget;
       
        #region Public properties
        
        public ProLink.Core.UI.IDeviceContext Context { get; set; }
        public ControlDefinition Definition { get; set; }
        public void OnCultureChanged(string culture) { }
        /// <summary>
        /// The getter returns the widget captured at construction; the setter only writes a log
        /// entry and stores nothing.
        /// </summary>
        public ProLink.Core.Client.IDeviceWidget DeviceWidget
        {
            get 
            {
               
                return _AlertDeviceWidget; 
            }
            set
            {
                log.Info("By backend it sets the requested widget info");
            }
        }
        public bool Enabled { get; set; }
        public bool Visible { get; set; }
        public bool HideorShowVisibility { get; set; }
        /// <summary>
        /// FindResource throws when the key is missing, so that case is logged and the icon is left
        /// as it was.
        /// </summary>
        public void Initialize() {
            try
            {
                Icon = System.Windows.Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        public IUnityContainer Container { get; set; }
        public IEventAggregator EventAggregator { get; set; }
        #endregion

        #region Constructor 
       /// <summary>
       /// The description text is looked up through the resource provider, with the definition's
       /// Description as the key.
       /// </summary>
       public RF_AlertDetailedView(ProLink.Core.UI.IDeviceContext context, ProLink.Core.ControlDefinition definition)
        {
           
            InitializeComponent();
            alertDescription.Definition = definition;
            alertDescription.Context = context;
            alertDescription.SetLabelText(context.ResourceProvider.GetString(definition.Description));
           alertTitle.Visibility = System.Windows.Visibility.Collapsed;
           alertResolutionTitle.Visibility = System.Windows.Visibility.Collapsed;
           alertResolution.Visibility = System.Windows.Visibility.Collapsed;
           
        }

        /// <summary>
        /// Context must be assigned before Initialize(alertinfo), because that method reads
        /// Context.Device and Context.ResourceProvider.
        /// </summary>
        public RF_AlertDetailedView(Alert alertinfo, Object viewModel, ProLink.Core.IResourceProvider _StringProvider, ProLink.Core.UI.IDeviceContext context)
        {
          
            InitializeComponent();
            this.Context = context;
            Initialize(alertinfo);
            Loaded += AlertDetailedView_Loaded;
            Initialized += AlertDetailedView_Initialized;
        
            Icon = System.Windows.Application.Current.FindResource("ApplicationIcon") as System.Windows.Media.ImageSource;
                // For a StatusDeviceWidget the alert is still bound, but no widget is kept and no
                // action buttons are listed.
                if (viewModel is StatusDeviceWidget)
                {
                    this.DataContext = alertinfo;
                    return;
                }
                
                _AlertDeviceWidget = viewModel as AlertDashboardDeviceWidget;
                
                this.DataContext = alertinfo;

                // Each child is cast to AlertActionDefinition and its Text is filled from the
                // translated Label before the list is bound, so the buttons show the translated
                // text.
                if (null != alertinfo.AlertActionsDefinition)
                {
                    
                    foreach(IConfigurationElement item in alertinfo.AlertActionsDefinition.Children)
                    {
                        AlertActionDefinition action = (AlertActionDefinition) item;
                        action.Text = _StringProvider.GetString(action.Label);
                    }
                    
                    lstButton.ItemsSource = alertinfo.AlertActionsDefinition.Children;
                }
            
        }
        #endregion

        #region private methods
        /// <summary>
        /// Owner is taken from ParentWindow when Initialized fires, so ParentWindow must be
        /// assigned before then to have any effect.
        /// </summary>
        private void AlertDetailedView_Initialized(object sender, EventArgs e)
        {
            try
            {
                if (ParentWindow != null)
                {
                    Owner = ParentWindow;
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        void AlertDetailedView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
           
        }


        /// <summary>
        /// The clicked button's Tag carries its AlertActionDefinition. An "Acknowledge" button
        /// sends its Name and is disabled; any other sends its Action. For example, ButtonType
        /// "Acknowledge" with Name "Ack" sends "Ack". The view then closes.
        /// </summary>
        private void lstButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button buttonclicked = e.OriginalSource as Button;

            AlertActionDefinition alertActionDefinitionObject = buttonclicked.Tag as AlertActionDefinition;

            string action = string.Empty;
           
            if(alertActionDefinitionObject.ButtonType != "" && alertActionDefinitionObject.ButtonType == "Acknowledge")
            {
                action = alertActionDefinitionObject.Name;
                buttonclicked.IsEnabled = false;
            }
            else
            {
                action = alertActionDefinitionObject.Action;
            }
            _AlertDeviceWidget.ExecuteOperation(action);
            Close();
        }

      /// <summary>
      /// Builds a new ControlDefinition for each label part, picks the description and image from
      /// the title label and the device's features, then loads the image.
      /// </summary>
      public void Initialize(Alert alertInfo) 
        {
         
            Definition = new ControlDefinition();
             alertTitle.Definition = new ControlDefinition();
            alertTitle.Context = Context;
            alertTitle.Definition.Label = alertInfo.Definition.Label;
            alertTitle.Initialize();

             alertDescription.Definition = new ControlDefinition();

            
             // For this title, the pressure-only feature is checked first, so it wins when both
             // features are enabled. When neither is enabled, the description label is left unset.
             // The image is replaced only for type codes 115 and 58; other codes keep the existing
             // AlertImage.
             if (alertTitle.Definition.Label == "ProcessPressureBelowDensityLimit_Label")
             {
                    if (Context.Device.IsFeatureEnabled("IsWithPressureCompensation"))
                    {
                        alertDescription.Definition.Label = Context.ResourceProvider.GetString("ProcessPressureBelowDensityLimit_DescriptionPOnly");
                        if (Context.Device.Identity.DeviceTypeCode == 115)
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800DHR7\Images\Status-Bit-Index-44-and-42-for-P-Comp-Only.gif";
                        else if (Context.Device.Identity.DeviceTypeCode == 58)
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800D\Images\Status-Bit-Index-44-and-42-for-P-Comp-Only.gif";
                    }
                    else if (Context.Device.IsFeatureEnabled("IsWithPressureAndTemperatureCompensation"))
                    {
                        alertDescription.Definition.Label = Context.ResourceProvider.GetString("ProcessPressureBelowDensityLimit_Description");
                        if (Context.Device.Identity.DeviceTypeCode == 115)
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800DHR7\Images\Status-Bit-Index-44-for-P+T.gif";
                        else if (Context.Device.Identity.DeviceTypeCode == 58)
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800D\Images\Status-Bit-Index-44-for-P+T.gif";
                    }
            
             }
             else
             {
                 alertDescription.Definition.Label = alertInfo.Definition.Description;
             }


             // Only the image changes here; the description keeps the alert definition's
             // Description from the else branch above. IsGoToAlarm picks between two images for
             // each type code.
             if (alertTitle.Definition.Label == "ProcessPressureUnavailable_Label")
             {
                    if (Context.Device.Identity.DeviceTypeCode == 115)
                    {
                        if (Context.Device.IsFeatureEnabled("IsGoToAlarm"))
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800DHR7\Images\Status-Bit-Index-40-Only.gif";
                        else
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800DHR7\Images\Status-Bit-Index-40.gif";
                    }
                    else if (Context.Device.Identity.DeviceTypeCode == 58)
                    {
                        if (Context.Device.IsFeatureEnabled("IsGoToAlarm"))
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800D\Images\Status-Bit-Index-40-Only.gif";
                        else
                            alertInfo.Definition.AlertImage = @"Devices\0026\8800D\Images\Status-Bit-Index-40.gif";
                    }
            
             }
              
             // The description part is initialized only after its label has been chosen above.
             alertDescription.Context = Context;
             alertDescription.Initialize();
            

             alertResolutionTitle.Definition = new ControlDefinition();
             alertResolutionTitle.Definition.Label = Context.ResourceProvider.GetString("Resolution");
             alertResolutionTitle.Context = Context;
             alertResolutionTitle.Initialize();

             alertResolution.Definition = new ControlDefinition();
             alertResolution.Definition.Label = alertInfo.Definition.Resolution;
             alertResolution.Context = Context;
             alertResolution.Initialize();


             // An image is shown only when the definition holds a path. A non-empty
             // alertInfo.AlertImage is used as it stands; otherwise the definition path, possibly
             // replaced above, is turned into an absolute path first.
             if (!string.IsNullOrWhiteSpace(alertInfo.Definition.AlertImage))
             {
                 if (!string.IsNullOrEmpty(alertInfo.AlertImage))
                 {
                     AlertDeviceImage.Source = ImagePathConverter(alertInfo.AlertImage);                   
                 }
                 else
                 {
                     string imageFilepath=ProLinkPath.GetAbsoultePath(alertInfo.Definition.AlertImage);
                     if (!string.IsNullOrEmpty(imageFilepath))
                     {
                         AlertDeviceImage.Source = ImagePathConverter(imageFilepath);
                     }
                 }
            }

        }

      

       

        /// <summary>
        /// Turns a path string into an ImageSource with ImageSourceConverter. On failure it logs
        /// the message and returns null, which leaves the image empty.
        /// </summary>
        private System.Windows.Media.ImageSource ImagePathConverter(string filePath)
        {
            try
            {
                System.Windows.Media.ImageSourceConverter imgConvert = new System.Windows.Media.ImageSourceConverter();
                return (System.Windows.Media.ImageSource)imgConvert.ConvertFrom(filePath);
            }
            catch (Exception ex)
            {
                log.Error("Exception captured in RF_AlertDetailedView::  ImagePathConverter(): " + ex.Message);
            }

            return null;
        }

        #endregion

        #region public method
        /// <summary>
        /// The int is widened to the double Width, which WPF measures in device-independent units.
        /// </summary>
        public void SetAlertDescriptionWidth(int width)
        {
            alertDescription.Width = width;
        }
        #endregion
        /// <summary>
        /// Applied as Owner when the Initialized event fires.
        /// </summary>
        public System.Windows.Window ParentWindow { get; set; }

        /// <summary>
        /// Explicit interface member that forwards to the view's own Close.
        /// </summary>
        void ProLink.Core.UI.IProLinkControl.Close()
        {
            Close();
        }

        #region IDisposable implemetation


        public void Dispose()
        {
            Dispose(true);
        }
        #endregion

        /// <summary>
        /// Runs its clean-up only when called with true, which Dispose() does. Removing the
        /// handlers that the second constructor added is harmless when they were never added,
        /// because removing a handler that is not attached does nothing.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                DeviceWidget = null;
                _AlertDeviceWidget = null;
                Context = null;
                Definition = null;
                Container = null;
                EventAggregator = null;
                Loaded -= AlertDetailedView_Loaded;
                Initialized -= AlertDetailedView_Initialized;
            }

        }
    }
}
