/*
 * Shows a device's alerts in three expandable groups: failed (critical), maintenance and advisory.
 * Initialize links the device widget back to this control, creates a data item for every alert
 * definition in each configured group, sets each group's icon and subscribes. It then applies the
 * short view and starts a loading animation. showAlert can be called from any thread and marshals
 * itself onto the UI dispatcher. It binds each group present in the collection to its list box and
 * hides absent groups, or shows a no-alerts message when the collection is empty. Language changes
 * re-apply the labels, and Dispose unhooks the language handler and releases the device widget,
 * the definition and the loading image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using ProLink.MessageBox;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Controls.Properties;
using ProLink.Core.Configuration;
using System.ComponentModel;
using System.Windows.Threading;
using System.Drawing;
using ProLink.Core.Util;
using NLog;


namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for AlertDashBoardWidget.xaml
    /// </summary>
    public partial class AlertDashBoardWidget : ProLinkWidgetControl
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Typed reference to the device widget, set in Initialize and used by btnChecked_Click and
        /// Dispose, which nulls it after disposing it.
        /// </summary>
        private AlertDashboardDeviceWidget _AlertDeviceWidget ;
        #region Properties
        /// <summary>
        /// Typed view over the base Definition; the as cast yields null when Definition is not a
        /// WidgetDefinition, and Dispose clears it through the setter.
        /// </summary>
        public WidgetDefinition WidgetDefinition
        {
            get { return Definition as WidgetDefinition; }

            set { this.Definition = value;}
        }
        /// <summary>
        /// Localized header text filled by ApplyLables and returned by GetWidgetHeader; it stays
        /// empty until Initialize has run.
        /// </summary>
        private string Widgetlabel = string.Empty;

        #endregion
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="AlertDashBoardWidget"/> class.
        /// </summary>
        public AlertDashBoardWidget()
        {
            InitializeComponent();
        }
        #endregion
        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            AlertDashboardDeviceWidget widget = DeviceWidget as AlertDashboardDeviceWidget;
            // The back-reference is set before DeviceWidget.Initialize runs, so it already exists
            // during that call.
            widget.AlertWidget = this;
            _AlertDeviceWidget = widget;
            DeviceWidget.Initialize();

            // Needs Context.ResourceProvider and WidgetDefinition to be available, because the
            // header label key is read from WidgetDefinition.Label.
            this.ApplyLables();


            // Each of the three groups is handled the same way: a data item is created for each
            // AlertDefinition child, other children are skipped, and then the group icon is set if
            // a resource key is given. An exception stops the remaining groups, but it is logged
            // and Initialize continues to Subscribe.
            try
            {
                AlertGroupDefinition group = DeviceWidget.Device.DeviceConfiguration.GetAlertGroup("AlertFailedGroup");
                if (group != null)
                {
                    foreach (IConfigurationElement element in group.Children)
                    {
                        if (element is AlertDefinition)
                        {
                            widget.GetORCreateDataItem(element as AlertDefinition);
                        }
                    }
                    // FindResource throws when the key is missing, which lands in the catch below;
                    // a resource that is not an ImageSource yields null through the as cast.
                    if (!string.IsNullOrEmpty(group.ErrorStatusImageSource))
                        this.ImgCritcalAlert.Source = Application.Current.FindResource(group.ErrorStatusImageSource) as ImageSource;
                }

                group = DeviceWidget.Device.DeviceConfiguration.GetAlertGroup("AlertMaintenanceGroup");
                if (group != null)
                {
                    foreach (IConfigurationElement element in group.Children)
                    {
                        if (element is AlertDefinition)
                        {
                            widget.GetORCreateDataItem(element as AlertDefinition);
                        }
                    }
                    // Maintenance reads MaintenanceImageSource, failed reads
                    // ErrorStatusImageSource and advisory reads AdvisoryImageSource, each from its
                    // own group.
                    if (!string.IsNullOrEmpty(group.MaintenanceImageSource))
                       this.ImgMaintenanceAlert.Source = Application.Current.FindResource(group.MaintenanceImageSource) as ImageSource;
                }

                group = DeviceWidget.Device.DeviceConfiguration.GetAlertGroup("AlertAdvisoryGroup");
                if (group != null)
                {

                    foreach (IConfigurationElement element in group.Children)
                    {
                        if (element is AlertDefinition)
                        {
                            widget.GetORCreateDataItem(element as AlertDefinition);
                        }
                    }

                    if (!string.IsNullOrEmpty(group.AdvisoryImageSource))
                        this.ImgAdvisoryAlert.Source = Application.Current.FindResource(group.AdvisoryImageSource) as ImageSource;
                }
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured", ex);
            }

            // Subscribe runs only after the data items for all found alert definitions have been
            // created.
            DeviceWidget.Subscribe();

            // Both calls set the same templates, the button text and the grid visibility, so the
            // second one wins: the lists end in the short template, the grids are visible and
            // BtnView reads "DetailView".
            ShowDetailedView();
            ShowShortView();

            this.InitializeInProgressANimation();

            // Removed again in CloseButton_Click and in Dispose.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }

        /// <summary>
        /// Handles the Click event of the CloseButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="RoutedEventArgs"/> instance containing the event data.</param>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The close request is raised first, and the language handler is detached afterwards,
            // only when Context and its ResourceProvider exist.
            this.OnRequestCloseDeviceWidget();
            if (Context != null && Context.ResourceProvider != null)
               Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
        }


        /// <summary>
        /// Handles the Click event of the lstButton control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.Windows.RoutedEventArgs"/> instance containing the event data.</param>
        private void lstButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Button button = e.OriginalSource as Button;

           (e.OriginalSource as Button).Focus();
            // The clicked button's Tag is expected to hold an AlertActionDefinition, whose Action
            // is passed to the device widget to run.
            AlertActionDefinition ActiondDefination = button.Tag as AlertActionDefinition;
            DeviceWidget.ExecuteOperation(ActiondDefination.Action);

        }



        /// <summary>
        /// BtnView is a toggle: checked shows the detailed template, unchecked shows the short one.
        /// </summary>
        private void btnView_Checked(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowDetailedView();
        }
        private void btnView_Unchecked(object sender, System.Windows.RoutedEventArgs e)
        {
            ShowShortView();
        }

        public void showAlert(AlertGroupCollection groupCollection)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                // Dispatcher.Invoke is synchronous, so the calling thread waits until the UI
                // thread has applied the update.
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new ShowAleartDelegate(showAlert), groupCollection);
            }
            else
            {
                if (groupCollection.Count != 0)
                {
                    try
                    {
                        // The group keys are the same ones read from the configuration in
                        // Initialize; each key maps to its own list box, expander and header
                        // label.
                        if (groupCollection.Contains("AlertFailedGroup"))
                        {
                            // critical 
                            UpdateAlertCollection(groupCollection["AlertFailedGroup"], this.CritcalAlertList, this.CritcalAlertExp, this.LblCritcalAlertExpHeader);
                        }
                        else
                        {
                            this.CritcalAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertMaintenanceGroup"))
                        {
                            // Maintenance Alert
                            UpdateAlertCollection(groupCollection["AlertMaintenanceGroup"], this.MaintenanceAlertList, this.MaintenanceAlertExp, this.LblMaintenanceAlertExpHeader);
                        }
                        else
                        {
                            this.MaintenanceAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertAdvisoryGroup"))
                        {
                            // Advisory Alert
                            UpdateAlertCollection(groupCollection["AlertAdvisoryGroup"], this.AdvisoryAlertList, this.AdvisoryAlertExp, this.LblAdvisoryAlertExpHeader);
                        }
                        else
                        {
                            this.AdvisoryAlertExp.Visibility = Visibility.Collapsed;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred while Alert genrated", ex);
                    }
                    // These run even if a group update threw, so the loading indicator is still
                    // replaced and the alert panel is still shown.
                    SetVisibilility();
                    SetAlertPannelVisibilility(System.Windows.Visibility.Visible);
                    SetMessageInfoVisibilility(System.Windows.Visibility.Collapsed);
                }
                else
                {
                    // An empty collection hides the alert panel and shows the no-alerts message;
                    // SetVisibilility is not called here, so the progress image and status text
                    // keep their current visibility.
                    SetAlertPannelVisibilility(System.Windows.Visibility.Collapsed);
                    SetMessageInfoVisibilility(System.Windows.Visibility.Visible);

                }
            }
        }

        /// <summary>
        /// Called when [subscribe].
        /// </summary>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.SubscriptionEvent"/> instance containing the event data.</param>
        public void OnSubscribe(SubscriptionEvent eventArgs)
        {

            // Only the item views of the three lists are regenerated; their DataContext is left as
            // it is.
            this.AlertRefresh();
            
        }

        private delegate void SetVisibilityDelegate();

        private void ApplyLables()
        {
            this.BtnView.Content = Context.ResourceProvider.GetString("DetailView");
            this.TxtblkNoAlerts.Text = Context.ResourceProvider.GetString("NoActiveAlerts");
            this.LblMessageInfo.Content = Context.ResourceProvider.GetString("NoActiveAlerts");
            this.TxtStatus.Text = Context.ResourceProvider.GetString("LoadingAlerts");
            // The three "no active" text blocks share one resource string.
            this.MainTxtNoActive.Text =this.AdvisoryTxtNoActive.Text =this.CritcalAlertNoActive.Text = Context.ResourceProvider.GetString("Active");

            this.Widgetlabel = Context.ResourceProvider.GetString(WidgetDefinition.Label);
        }
        private void ResourceProvider_LanguageChanged(string culture)
        {
            this.ApplyLables();
            // Listeners of WidgetHeader are notified after Widgetlabel has been re-read in the new
            // language.
            OnPropertyChanged("WidgetHeader");
        }

        private void InitializeInProgressANimation()
        {
            try
            {
                // The path is resolved through ProLinkPath; FromFile throws if the file cannot be
                // loaded, which is logged. The image is kept in a field so that Dispose can
                // release it.
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath(@"Images\LoadingAlerts.gif"));

                if (image != null)
                    ImgProgress.LoadImage((Bitmap)image);
            }
            catch(Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }


        public override object GetWidgetHeader()
        {
            return Widgetlabel;
        }
        /// <summary>
        /// Swaps the loading indicator (progress image and status text) for the list border and
        /// action buttons, marshalling onto the UI thread when needed.
        /// </summary>
        private void SetVisibilility()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.ImgProgress.Visibility = this.TxtStatus.Visibility = System.Windows.Visibility.Collapsed;
                BdrListBox.Visibility = this.stkButtons.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetVisibilityDelegate(SetVisibilility));
            }
        }

        private delegate void AlertRefreshDelegate();
        /// <summary>
        /// Items.Refresh regenerates the item containers, so changed alert values appear without
        /// rebinding the lists.
        /// </summary>
        private void AlertRefresh()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.CritcalAlertList.Items.Refresh();
                this.MaintenanceAlertList.Items.Refresh();
                this.AdvisoryAlertList.Items.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertRefreshDelegate(AlertRefresh));
            }
        }
        private void ShowShortView()
        {

            // The short view uses one shared template for all three lists, and BtnView offers
            // "DetailView".
            CritcalAlertList.ItemTemplate = MaintenanceAlertList.ItemTemplate = AdvisoryAlertList.ItemTemplate = this.FindResource("AlertDashBoardTemplateShortView") as DataTemplate;
            
            BtnView.Content = Context.ResourceProvider.GetString("DetailView");
            CritcalAlertgGrd.Visibility = AdvisoryAlertGrd.Visibility = MaintenanceAlertGrd.Visibility = System.Windows.Visibility.Visible;
        }
        private void ShowDetailedView()
        {
            CritcalAlertList.ItemTemplate = MaintenanceAlertList.ItemTemplate = AdvisoryAlertList.ItemTemplate = this.FindResource("AlertDashBoardTemplateDetailView") as DataTemplate;
           
            BtnView.Content = Context.ResourceProvider.GetString("Overview");
            // Hidden, unlike Collapsed, keeps the grids' layout space while the detailed template
            // is shown.
            CritcalAlertgGrd.Visibility = AdvisoryAlertGrd.Visibility = MaintenanceAlertGrd.Visibility = System.Windows.Visibility.Hidden;
        }

        private delegate void UpdateAlertCollectionDelegate(AlertGroup Group, ListBox listbox, Expander expander, Label lblHeader);
        /// <summary>
        /// DataContext is cleared and the items refreshed before the group is assigned again, so
        /// the list rebinds even when the same AlertGroup instance is passed twice; assigning an
        /// equal value raises no change. The header becomes, for example, "3 Critical" for three
        /// alerts in a group whose DisplayText is "Critical".
        /// </summary>
        private void UpdateAlertCollection(AlertGroup Group, ListBox listbox, Expander expander, Label lblHeader)
        {
            if (this.Dispatcher.CheckAccess())
            {
                listbox.DataContext = null;
                listbox.Items.Refresh();
                expander.Visibility = System.Windows.Visibility.Visible;
                lblHeader.Content = Group.Alerts.Count.ToString() + " " + Group.DisplayText.ToString();
                listbox.DataContext = Group;

            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateAlertCollectionDelegate(UpdateAlertCollection), Group, listbox, expander, lblHeader);
            }
        }

        private delegate void SetAlertPannelVisibilityDelegate(Visibility visibility);
        /// <summary>
        /// Follows the same dispatcher pattern as SetMessageInfoVisibilility, so either can be
        /// called from any thread.
        /// </summary>
        private void SetAlertPannelVisibilility(Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.AlertPannel.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetAlertPannelVisibilityDelegate(SetAlertPannelVisibilility), visibility);
            }
        }


        private delegate void SetMessageInfoVisibilityDelegate(Visibility visibility);
        private void SetMessageInfoVisibilility(Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.LblMessageInfo.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new SetMessageInfoVisibilityDelegate(SetMessageInfoVisibilility), visibility);
            }
        }
 
        #region Create Methods

        /// <summary>
        /// Creates the device widget.
        /// </summary>
        /// <returns></returns>
        protected override IDeviceWidget CreateDeviceWidget()
        {
            // The device widget is built with the same Context as this control.
            return new AlertDashboardDeviceWidget(this.Context);
        }
        #endregion
        /// <summary>
        /// Loading GIF created in InitializeInProgressANimation and disposed in Dispose.
        /// </summary>
        private System.Drawing.Image image;
        private delegate void ShowAleartDelegate(AlertGroupCollection groupCollection);

        /// <summary>
        /// Opens a modal detail dialog for the Alert held in the toggle's Tag. Its parent is the
        /// "Shell" window when a Container can resolve one, and its owner comes from
        /// ProlinkWindowOwner. ShowDialog blocks until the dialog closes.
        /// </summary>
        private void btnChecked_Click(object sender, RoutedEventArgs e)
        {
            RF_AlertDetailedView rfalertdetail = new RF_AlertDetailedView((sender as ToggleButton).Tag as Alert, _AlertDeviceWidget, _AlertDeviceWidget.ResourceProvider, Context);
            if (Container != null)
            {
                Window ShellWindow = Container.Resolve(typeof(Window), "Shell") as Window;
                if (ShellWindow != null)
                    rfalertdetail.ParentWindow = ShellWindow;

            }
            rfalertdetail.Owner = ProlinkWindowOwner.WindowOwner;
            rfalertdetail.ShowDialog();


        }


        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scroolviewer = sender as ScrollViewer;
            // Scrolls one line per wheel event whatever the magnitude: a Delta of 120 scrolls up
            // and a Delta of -120 scrolls down, while a Delta of 0 also goes down. Setting Handled
            // stops outer scroll viewers from scrolling as well.
            if (e.Delta > 0)
            {
                scroolviewer.LineUp();
            }
            else
            {
                scroolviewer.LineDown();
            }
            e.Handled = true;
        }

        /// <summary>
        /// Managed cleanup runs only when isDisposable is true. Each field is nulled after release,
        /// so a repeated Dispose skips it. The base Dispose is called in both cases.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if(isDisposable)
            {
               if (Context != null && Context.ResourceProvider != null)
                  Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;

               if (_AlertDeviceWidget != null)
               {
                  _AlertDeviceWidget.Dispose();
                  _AlertDeviceWidget = null;
               }

               if (WidgetDefinition != null)
               {
                  ((ConfigurationElement)WidgetDefinition).Dispose();
                  WidgetDefinition = null;
               }

               if (image != null)
               {
                  image.Dispose();
                  image = null;
               }
            }
            base.Dispose(isDisposable);
        }
    }
}
