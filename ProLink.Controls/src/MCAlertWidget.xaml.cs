/*
 * Shows a device's active alerts in a WPF widget, split into six expander groups (failed,
 * maintenance, advisory, function check, out of specification, other), each backed by its own list
 * box. Initialize links the widget to its AlertDeviceWidget, applies localized labels and group
 * icons, subscribes the device widget and leaves the short view as the starting layout. New alert
 * sets come in through showAlert, and it and the other public or shared update methods move
 * themselves onto the UI dispatcher when called from another thread. Acknowledge buttons and
 * checkboxes run named device operations through DeviceWidget.ExecuteOperation and then refresh
 * the lists. Opening an alert first reads its alert conditions from the device.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Core.Configuration;
using ProLink.Controls;
using NLog;
using Image = System.Drawing.Image;
using System.Windows.Media.Animation;
using System.Windows.Threading;


namespace ProLink.Controls
{
    public partial class MCAlertWidget : ProLinkWidgetControl
    {

        /// <summary>
        /// Typed view over the base Definition: the getter returns null when Definition is not a
        /// WidgetDefinition, and Dispose clears Definition through the setter.
        /// </summary>
        public WidgetDefinition WidgetDefinition
        {
            get { return this.Definition as WidgetDefinition; }
            set { this.Definition = value; }
        }
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public int TotalNoAlerts;
        /// <summary>
        /// Set only when DeviceWidget is an AlertDeviceWidget; the detail dialogs receive it and
        /// Dispose releases it.
        /// </summary>
        private AlertDeviceWidget _AlertDeviceWidget;
        /// <summary>
        /// Loading GIF read from disk by InitializeInProgressANimation, kept as a field so Dispose
        /// can free the GDI+ image.
        /// </summary>
        private Image image;
        public MCAlertWidget()
        {
            InitializeComponent();
            // The widget is its own DataContext, so XAML bindings resolve against its public
            // members.
            this.DataContext = this;

        }

        /// <summary>
        /// Order matters: the device widget is initialized before the alert group is read, data
        /// items exist before Subscribe starts updates, and the view templates are set before any
        /// alerts arrive.
        /// </summary>
        public override void Initialize()
{
 	base.Initialize();

    // If DeviceWidget is not an AlertDeviceWidget, the back-reference and data-item creation are
    // skipped, but the rest of Initialize still runs.
    AlertDeviceWidget deviceWidget = DeviceWidget as AlertDeviceWidget;
    if (deviceWidget != null)
    {
        deviceWidget.MCAlertWidget = this;
        _AlertDeviceWidget = deviceWidget;
    }

    // The definition's LoadAckAll flag alone decides whether the Acknowledge All button is shown.
    if (DeviceWidget.Definition.LoadAckAll)
    {
        BtnAckAll.Visibility = System.Windows.Visibility.Visible;
    }
    else
    {
        BtnAckAll.Visibility = System.Windows.Visibility.Collapsed;
    }
    DeviceWidget.Initialize();
    ApplyLables();

    // A failed group lookup or a missing image resource key is logged here, and Initialize still
    // goes on to Subscribe and set up the views.
    try
    {
        AlertGroupDefinition alerts = DeviceWidget.Device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget");
        if (alerts != null)
        {
            // Only AlertDefinition children get a data item on the device widget; other child
            // types are skipped.
            foreach (var alert in alerts.Children)
            {
                if (deviceWidget != null && alert is AlertDefinition)
                {
                    deviceWidget.GetORCreateDataItem(alert as AlertDefinition);
                }

            }

            // Each group icon is replaced only when the group names a resource key; otherwise the
            // icon set in XAML stays.
            if (!string.IsNullOrEmpty(alerts.ErrorStatusImageSource))
            {
                ImgCritcalAlert.Source = Application.Current.FindResource(
                    alerts.ErrorStatusImageSource) as ImageSource;
            }
            if (!string.IsNullOrEmpty(alerts.CheckFunctionImageSource))
            {
                ImgFunctionCheckAlert.Source = Application.Current.FindResource(
                    alerts.CheckFunctionImageSource) as ImageSource;
            }

            if (!string.IsNullOrEmpty(alerts.MaintenanceImageSource))
            {
                ImgMaintenanceAlert.Source = Application.Current.FindResource(
                    alerts.MaintenanceImageSource) as ImageSource;
            }

            if (!string.IsNullOrEmpty(alerts.OutOfSpecificationImageSource))
            {
                ImgOutOfSpecification.Source = Application.Current.FindResource(
                    alerts.OutOfSpecificationImageSource) as ImageSource;
            }
        }
    }
    catch (Exception ex)
    {
        log.Error("Exception Captured", ex);
    }

    DeviceWidget.Subscribe();

    // Both views are applied in turn and the last call wins, so the widget starts in the short
    // view.
    ShowDetailedView();
    ShowShortView();
    InitializeInProgressANimation();

    // This handler is removed again in CloseButton_Click and in Dispose.
    Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

    // The handler is attached on each Initialize call and scrolls the alert list to the top once
    // the control is loaded.
    Loaded += new RoutedEventHandler(MCAlertWidget_Loaded);
}

void MCAlertWidget_Loaded(object sender, RoutedEventArgs e)
        {
            ScrollList.ScrollToHome();


        }

/// <summary>
/// Requests closing before dropping the language handler. Dispose removes the same handler again,
/// and removing a handler that is not attached does nothing.
/// </summary>
private void CloseButton_Click(object sender, RoutedEventArgs e)
{
    OnRequestCloseDeviceWidget();
    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
}

/// <summary>
/// The sender is a Button despite the handler's name; any other sender is ignored. Focus moves to
/// the button before "AcknowledgeAllOperation" runs, and the lists are then refreshed so they show
/// the new acknowledge states.
/// </summary>
private void checkBoxAckAll_Checked(object sender, RoutedEventArgs e)
{
    Button checkBox = sender as Button;
    if (checkBox == null) return;
    checkBox.Focus();
    DeviceWidget.ExecuteOperation("AcknowledgeAllOperation");
    AlertRefresh();
}


/// <summary>
/// The ToggleButton's Tag carries the Alert. Its conditions are read from the device before a
/// dialog opens, so the dialog sees a filled LstAlertCondition. If the container has no "Shell"
/// window, the conditions are still updated but no dialog opens.
/// </summary>
private void btnChecked_Click(object sender, RoutedEventArgs e)
{
    Alert alert = (sender as System.Windows.Controls.Primitives.ToggleButton).Tag as Alert;

    if (alert != null)
    {
        AlertRefresh();
        AlertCollection alertcoll = new AlertCollection();
        alertcoll.Add(alert);
        this.UpdateAlertCondition(alertcoll);
    }

    if (alert != null && Container != null)
    {
        var parentWindow = Container.Resolve(typeof(Window), "Shell") as Window;
        if (parentWindow != null)
        {
            Window owner = parentWindow as Window;
            // Only the alert named "Register5589Bit14" opens ConfigAlertPopupView; every other
            // alert opens AlertDetailedView. ShowDialog blocks until the dialog closes.
            if (alert.Definition.Name != "Register5589Bit14")
            {
                AlertDetailedView butVaiableView = new AlertDetailedView(alert, _AlertDeviceWidget, _AlertDeviceWidget.ResourceProvider, Context)
                {
                        ParentWindow = owner,
                        Owner = ProlinkWindowOwner.WindowOwner
                };

                butVaiableView.ShowDialog();
            }
            else
            {
                ConfigAlertPopupView butVaiableView = new ConfigAlertPopupView(alert, _AlertDeviceWidget, _AlertDeviceWidget.ResourceProvider, Context)
                {
                    ParentWindow = owner,
                    Owner = ProlinkWindowOwner.WindowOwner
                };

                butVaiableView.ShowDialog();
            }
        }
    }

}


/// <summary>
/// The clicked button's Tag carries an AlertActionDefinition. When its ButtonType equals the
/// localized "Acknowledge" text, the action's Name is run and the button is disabled before the
/// operation runs, whatever its result. Any other ButtonType, including an empty one, runs the
/// action's Action string instead.
/// </summary>
private void lstButton_Click(object sender, RoutedEventArgs e)
{
    Button btn = e.OriginalSource as Button;
    (e.OriginalSource as Button).Focus();
    AlertActionDefinition alertAction = (btn.Tag as AlertActionDefinition);
    string action = string.Empty;
    if (alertAction.ButtonType != "" && alertAction.ButtonType == Context.ResourceProvider.GetString("Acknowledge"))
    {
        action = alertAction.Name;
        btn.IsEnabled = false;
    }
    else
    {
        action = alertAction.Action; 
    }
    DeviceWidget.ExecuteOperation(action);
}

        /// <summary>
        /// The view toggle switches between the detailed view (checked) and the short view
        /// (unchecked).
        /// </summary>
        private void btnView_Checked(object sender, RoutedEventArgs e)
        {
            ShowDetailedView();
        }

private void btnView_Unchecked(object sender, RoutedEventArgs e)
{
    ShowShortView();
}

/// <summary>
/// The checkbox's Tag carries the Alert, and its AcknowledgeItemName is the operation to run. The
/// box is disabled only when ExecuteOperation returns true, so a failed acknowledge leaves it
/// clickable. The lists are refreshed in both cases.
/// </summary>
private void CheckBox_Checked(object sender, RoutedEventArgs e)
{

    CheckBox obj = e.OriginalSource as CheckBox;
    (sender as System.Windows.Controls.CheckBox).Focus();
    string actionname = (obj.Tag as Alert).Definition.AcknowledgeItemName.ToString();
    if (DeviceWidget.ExecuteOperation(actionname))
    {
        obj.IsEnabled = false;
    }
    AlertRefresh();
}

        /// <summary>
        /// The caption is chosen from the alert's Acknowledged state when the checkbox loads:
        /// "Acknowledged" or "Acknowledge" in the current language.
        /// </summary>
        private void chkAcknowledge_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox obj = sender as CheckBox;
            if ((obj.Tag as Alert).Acknowledged)
            {
                obj.Content = Context.ResourceProvider.GetString("Acknowledged");
            }
            else
            {
                obj.Content = Context.ResourceProvider.GetString("Acknowledge");
            }
        }

        /// <summary>
        /// Dispatcher.Invoke is synchronous, so a caller on another thread waits until the UI has
        /// been updated.
        /// </summary>
        public void showAlert(AlertGroupCollection groupCollection)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new ShowAleartDelegate(showAlert), groupCollection);
            }
            else
            {
                // An empty collection hides the alert panel and shows the "no active alerts"
                // message instead.
                if (groupCollection.Count != 0)
                {
                    // Each of the six group keys either fills and shows its expander or collapses
                    // it. For example, a collection holding only "AlertMaintenanceWidget" shows
                    // the maintenance group and collapses the other five. An exception stops the
                    // remaining groups, but the panel below is still made visible.
                    try
                    {
                        if (groupCollection.Contains("AlertFailedWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertFailedWidget"], CritcalAlertList, CritcalAlertExp, LblCritcalAlertExpHeader);


                        }
                        else
                        {
                            CritcalAlertExp.Visibility = Visibility.Collapsed;
                        }


                        if (groupCollection.Contains("AlertMaintenanceWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertMaintenanceWidget"], MaintenanceAlertList, MaintenanceAlertExp, LblMaintenanceAlertExpHeader);

                        }
                        else
                        {
                            MaintenanceAlertExp.Visibility = Visibility.Collapsed;
                        }


                        if (groupCollection.Contains("AlertAdvisoryWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertAdvisoryWidget"], AdvisoryAlertList, AdvisoryAlertExp, LblAdvisoryAlertExpHeader);

                        }
                        else
                        {
                            AdvisoryAlertExp.Visibility = Visibility.Collapsed;
                        }



                        if (groupCollection.Contains("AlertFunctionCheckWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertFunctionCheckWidget"], FunctionCheckAlertList, FunctionCheckAlertExp, LblFunctionCheckAlertExpHeader);

                        }
                        else
                        {
                            FunctionCheckAlertExp.Visibility = Visibility.Collapsed;
                        }


                        if (groupCollection.Contains("AlertOutofSpecificationWidget"))
                        {
                            UpdateAlertCollection(groupCollection["AlertOutofSpecificationWidget"], OutOfSpecificationAlertList, OutOfSpecificationAlertExp, LblOutOfSpecificationAlertExpHeader);
                        }
                        else
                        {
                            OutOfSpecificationAlertExp.Visibility = Visibility.Collapsed;
                        }

                        if (groupCollection.Contains("OtherAlertsSpecification"))
                        {
                            UpdateAlertCollection(groupCollection["OtherAlertsSpecification"], OtherAlertList, OtherAlertExp, LblOtherAlertExpHeader);
                        }
                        else
                        {
                            OtherAlertExp.Visibility = Visibility.Collapsed;
                        }

                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception occurred while Alert genrated", ex);
                    }
                    SetVisibilility();
                    SetAlertPannelVisibilility(Visibility.Visible);
                    SetMessageInfoVisibilility(Visibility.Collapsed);


                }
                else
                {
                    SetAlertPannelVisibilility(Visibility.Collapsed);
                    SetMessageInfoVisibilility(Visibility.Visible);
                }
            }
        }

        public void SetCheckAckAll(bool isChecked)
        {
            if (!BtnAckAll.Dispatcher.CheckAccess())
            {
                BtnAckAll.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new SetCheckAllDelegate(SetCheckAckAll), isChecked);
            }
        }

        /// <summary>
        /// Any subscription event triggers a full refresh of the six lists; AlertRefresh handles
        /// the thread switch.
        /// </summary>
        public void OnSubscribe(SubscriptionEvent eventArgs)
        {
            AlertRefresh();
        }

        #region Language Setup
        /// <summary>
        /// Runs again on every language change. The view button is always given the "DetailView"
        /// text here, whichever view is active.
        /// </summary>
        private void ApplyLables()
        {

            BtnView.Content = Context.ResourceProvider.GetString("DetailView");

            TxtblkNoAlerts.Text = Context.ResourceProvider.GetString("NoActiveAlerts");
            LblMessageInfo.Content = Context.ResourceProvider.GetString("NoActiveAlerts");
            TxtStatus.Text = Context.ResourceProvider.GetString("LoadingAlerts");
            BtnAckAll.Content = Context.ResourceProvider.GetString("AckAll");
            // One localized "Active" string goes to all six groups through the chained assignment.
            OutOfSpecificationAlertNoActive.Text = FunctionCheckAlertNoActive.Text = CritcalAlertNoActive.Text = MainTxtNoActive.Text = AdvisoryTxtNoActive.Text = OtherTxtNoActive.Text = Context.ResourceProvider.GetString("Active");
            // Only five groups get an acknowledge-state label; the Other group has none here or in
            // the view switches.
            OutOfSpecificationAlertNoAck.Text = FunctionCheckAlertNoAck.Text = CritcalAlertNoAck.Text = MainTxtNoAck.Text = AdvisoryTxtNoAck.Text = Context.ResourceProvider.GetString("AcknowledgeState");

        }

        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLables();
        }
        #endregion

        /// <summary>
        /// Image.FromFile throws if the GIF is missing or unreadable. That is logged, and the
        /// widget works without the loading animation.
        /// </summary>
        private void InitializeInProgressANimation()
        {
            try
            {
                image = Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\LoadingAlerts.gif"));
                if (image != null)
                {
                    ImgProgress.LoadImage((Bitmap)image);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        #region Dispatcher Delegates

        /// <summary>
        /// These delegates let the methods below call themselves again through Dispatcher.Invoke
        /// from a non-UI thread.
        /// </summary>
        private delegate void SetVisibilityDelegate();

        private delegate void AlertRefreshDelegate();

        /// <summary>
        /// Swaps the loading state for the alert view by hiding the progress image and status text
        /// and showing the view header, the list border and the button row.
        /// </summary>
        private void SetVisibilility()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new SetVisibilityDelegate(SetVisibilility));
            }
            else
            {
                ImgProgress.Visibility = TxtStatus.Visibility = Visibility.Collapsed;
                txtViewAlerts.Visibility = BdrListBox.Visibility = stkButtons.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Items.Refresh rebuilds each list's displayed items from its current source, so the item
        /// templates read the alert properties again.
        /// </summary>
        public void AlertRefresh()
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new AlertRefreshDelegate(AlertRefresh));
            }
            else
            {
                CritcalAlertList.Items.Refresh();
                MaintenanceAlertList.Items.Refresh();
                AdvisoryAlertList.Items.Refresh();
                FunctionCheckAlertList.Items.Refresh();
                OutOfSpecificationAlertList.Items.Refresh();
                OtherAlertList.Items.Refresh();
            }
        }

        #endregion

        /// <summary>
        /// The short view shows the per-group count grids and the active and acknowledge labels,
        /// uses the short item template, and sets the view button to offer the detailed view.
        /// </summary>
        private void ShowShortView()
        {
            ScrollList.ScrollToHome();
            OutOfSpecificationAlertgGrd.Visibility = FunctionCheckAlertgGrd.Visibility = AdvisoryAlertGrd.Visibility = MaintenanceAlertGrd.Visibility = CritcalAlertgGrd.Visibility = OtherAlertGrd.Visibility = System.Windows.Visibility.Visible;
            CritcalAlertList.ItemTemplate = MaintenanceAlertList.ItemTemplate = FunctionCheckAlertList.ItemTemplate = OutOfSpecificationAlertList.ItemTemplate =
            AdvisoryAlertList.ItemTemplate = OtherAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;
            BtnView.Content = Context.ResourceProvider.GetString("DetailView");
            txtViewAlerts.Text = Context.ResourceProvider.GetString("OverviewAlerts");
            OutOfSpecificationAlertNoActive.Visibility = FunctionCheckAlertNoActive.Visibility = CritcalAlertNoActive.Visibility = MainTxtNoActive.Visibility = AdvisoryTxtNoActive.Visibility = OtherTxtNoActive.Visibility = System.Windows.Visibility.Visible;
            OutOfSpecificationAlertNoAck.Visibility = FunctionCheckAlertNoAck.Visibility = CritcalAlertNoAck.Visibility = MainTxtNoAck.Visibility = AdvisoryTxtNoAck.Visibility = System.Windows.Visibility.Visible;
            
        }

        /// <summary>
        /// The grids are set to Hidden rather than Collapsed, so they keep their layout space.
        /// FindResource throws if the template key is missing.
        /// </summary>
        private void ShowDetailedView()
        {
            ScrollList.ScrollToHome();
            OutOfSpecificationAlertgGrd.Visibility = FunctionCheckAlertgGrd.Visibility = AdvisoryAlertGrd.Visibility = MaintenanceAlertGrd.Visibility = CritcalAlertgGrd.Visibility = OtherAlertGrd.Visibility = Visibility.Hidden;
            CritcalAlertList.ItemTemplate = OtherAlertList.ItemTemplate = OutOfSpecificationAlertList.ItemTemplate = FunctionCheckAlertList.ItemTemplate = MaintenanceAlertList.ItemTemplate 
                = AdvisoryAlertList.ItemTemplate =  this.FindResource("AlertTemplateDetailView") as DataTemplate;
            BtnView.Content = Context.ResourceProvider.GetString("Overview");
            txtViewAlerts.Text = Context.ResourceProvider.GetString("DetailviewAlerts");
            OutOfSpecificationAlertNoActive.Visibility = FunctionCheckAlertNoActive.Visibility = CritcalAlertNoActive.Visibility = MainTxtNoActive.Visibility = AdvisoryTxtNoActive.Visibility = OtherTxtNoActive.Visibility = Visibility.Collapsed;
            OutOfSpecificationAlertNoAck.Visibility = FunctionCheckAlertNoAck.Visibility = CritcalAlertNoAck.Visibility = MainTxtNoAck.Visibility = AdvisoryTxtNoAck.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// For each alert, its data item definition is looked up by the alert's name. Alerts with
        /// no NDDA definition or no AlertConditions children are skipped. All condition items of
        /// one alert are read in a single device read. If the read status is not good, that alert's
        /// LstAlertCondition is left as it was.
        /// </summary>
        public void UpdateAlertCondition(AlertCollection alertCollection)
        {
            foreach (Alert it in alertCollection)
            {
                NDDADataItemDefinition alertItemDef = Context.Device.GetDataItemDefinition(it.Name) as NDDADataItemDefinition;
                if (alertItemDef != null)
                {
                    AlertConditionsDefinition alertConDefinition = (alertItemDef.GetElement("AlertConditions") as AlertConditionsDefinition);
                    if (alertConDefinition != null && alertConDefinition.Children.Count > 0)
                    {
                        ItemValueResultCollection alertConditionResults = new ItemValueResultCollection();
                        DiagnosticInfoCollection alertDiagnosticInfo = new DiagnosticInfoCollection();

                        ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();
                        foreach (var currentitem in alertConDefinition.Children.OfType<AlertConditionDefinition>())
                        {
                            items.Add(new Item(currentitem.Name));
                        }

                        if (StatusCode.IsGood(Context.Device.Read(new OperationContext(IOPriority.NormalMin), items, out alertConditionResults, out alertDiagnosticInfo)))
                        {
                            List<ItemValueResult> lst = new List<ItemValueResult>();

                            // A condition counts as active when its value text is "1" or "true" in
                            // any letter case. For example, values A=1, B=0 and C="True" keep A
                            // and C.
                            lst = (from itemvalue in alertConditionResults where (itemvalue.Value).ToString() == "1" || (itemvalue.Value).ToString().ToLower() == "true" select itemvalue).ToList();

                            List<Alert> alertList = new List<Alert>();

                            foreach (var itemValue in lst)
                            {
                                var alertCondition = alertConDefinition.GetElement(itemValue.Name) as AlertConditionDefinition;
                                if (alertCondition != null)
                                {
                                    Alert Conditionalert = new Alert(alertCondition, Context);
                                    if (alertCondition.NeedHyperlink)
                                    {
                                        Conditionalert.NeedsHyperlink = true;
                                        // A malformed resolution text stops only the filling of this
                                        // condition's option texts; the condition is still listed and the
                                        // loop goes on.
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(alertCondition.Resolution))
                                            {
                                                // For this condition, the last character is dropped
                                                // from the first line, which is then cut into
                                                // characters 0–30, 32–78 and 80–124; the second line
                                                // is used whole.
                                                if (alertCondition.Name.ToString() == "Register5592Bit3")
                                                {
                                                    string[] spilitValue = Context.Device.ResourceProvider.GetString(alertCondition.Resolution).Split('\n');
                                                    Conditionalert.OptionText1 = spilitValue[0].Substring(0, spilitValue[0].Length - 1).Substring(0, 31);
                                                    Conditionalert.OptionText11 = spilitValue[0].Substring(0, spilitValue[0].Length - 1).Substring(32, 47);
                                                    Conditionalert.OptionText12 = spilitValue[0].Substring(0, spilitValue[0].Length - 1).Substring(80, 45);
                                                    Conditionalert.OptionText2 = spilitValue[1].Substring(0, spilitValue[1].Length);
                                                }
                                                else
                                                {
                                                    // For all other conditions, the trimmed first line
                                                    // is cut into characters 0–53 and 54–120, the second
                                                    // line loses its last character, and the third line
                                                    // is used as it is.
                                                    string[] spilitValue = Context.Device.ResourceProvider.GetString(alertCondition.Resolution).Split('\n');
                                                    Conditionalert.OptionText1 = spilitValue[0].Substring(0, spilitValue[0].Length - 1).Substring(0, 54);
                                                    Conditionalert.OptionText11 = spilitValue[0].Substring(0, spilitValue[0].Length - 1).Substring(54, 67);
                                                    Conditionalert.OptionText2 = spilitValue[1].Substring(0, spilitValue[1].Length - 1);
                                                    Conditionalert.OptionText3 = spilitValue[2];
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            log.Error("Exception Captured in MCAlertWidget::Update Alert Condition: " + e.Message);
                                        }
                                    }
                                    alertList.Add(Conditionalert);
                                }
                            }

                            // The conditions are sorted by their text in the current language;
                            // OrderBy is stable, so equal texts keep their read order.
                            it.LstAlertCondition = alertList.OrderBy(al => Context.ResourceProvider.GetString(al.Text)).ToList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Setting DataContext to null first forces a rebind even when the same Group object is
        /// assigned again, because reassigning an unchanged value raises no change. The header
        /// reads count then text; for example, 3 alerts with DisplayText "Maintenance" gives "3
        /// Maintenance".
        /// </summary>
        private void UpdateAlertCollection(AlertGroup Group, ListBox listbox, Expander expander, Label lblHeader)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new UpdateAlertCollectionDelegate(UpdateAlertCollection), Group, listbox, expander, lblHeader);
            }
            else
            {
                listbox.DataContext = null;
                listbox.Items.Refresh();
                expander.Visibility = System.Windows.Visibility.Visible;
                lblHeader.Content = Group.Alerts.Count.ToString() + " " + Group.DisplayText.ToString();
                listbox.DataContext = Group;
            }

        }

        /// <summary>
        /// Shows or hides the whole alert panel, moving onto the UI thread when needed.
        /// </summary>
        private void SetAlertPannelVisibilility(Visibility visibility)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new SetAlertPannelVisibilityDelegate(SetAlertPannelVisibilility), visibility);
            }
            else
            {
                AlertPannel.Visibility = visibility;
            }
        }


        /// <summary>
        /// Shows or hides the "no active alerts" message label, moving onto the UI thread when
        /// needed.
        /// </summary>
        private void SetMessageInfoVisibilility(Visibility visibility)
        {
            if (!this.Dispatcher.CheckAccess())
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal,
                                       new SetMessageInfoVisibilityDelegate(SetMessageInfoVisibilility), visibility);
            }
            else
            {
                LblMessageInfo.Visibility = visibility;
            }
        }

        /// <summary>
        /// Creates the device widget as an AlertDeviceWidget bound to this widget's Context.
        /// </summary>
        protected override IDeviceWidget CreateDeviceWidget()
        {
            return new AlertDeviceWidget(Context);
        }

        /// <summary>
        /// Each wheel event scrolls exactly one line whatever its size. A zero delta scrolls down.
        /// Marking the event handled stops the ScrollViewer's own wheel scrolling.
        /// </summary>
        private void ScrollViewer_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            ScrollViewer scrollViewer = sender as ScrollViewer;
            if (e.Delta > 0)
            {
                scrollViewer.LineUp();
            }
            else
            {
                scrollViewer.LineDown();
            }
            e.Handled = true;
        }

        /// <summary>
        /// The language handler is removed first, then the definition, the device widget and the
        /// GIF are disposed and cleared. base.Dispose always runs last.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                if(Context!=null && Context.ResourceProvider!=null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }
                if (WidgetDefinition != null)
                {
                    WidgetDefinition.Dispose();
                    WidgetDefinition = null;
                }
                if (_AlertDeviceWidget != null)
                {
                    _AlertDeviceWidget.Dispose();
                    _AlertDeviceWidget = null;
                }
                if (image != null)
                {
                    image.Dispose();
                    image = null;
                }
            }
            base.Dispose(isDisposable);
        }

        #region CheckAlertDelegate

        /// <summary>
        /// Delegate types for the dispatcher re-entry in SetCheckAckAll, showAlert and
        /// UpdateAlertCollection.
        /// </summary>
        private delegate void SetCheckAllDelegate(bool isChecked);
        private delegate void ShowAleartDelegate(AlertGroupCollection groupCollection);
        private delegate void UpdateAlertCollectionDelegate(AlertGroup Group, ListBox listbox, Expander expander, Label lblHeader);
        #endregion

        #region MessageInfoVisibilityDelegate
        /// <summary>
        /// Delegate types for the dispatcher re-entry of the panel and message visibility setters.
        /// </summary>
        private delegate void SetAlertPannelVisibilityDelegate(Visibility visibility);
        private delegate void SetMessageInfoVisibilityDelegate(Visibility visibility);
        #endregion
    }
}
