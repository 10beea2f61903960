/*
 * Shows a device's alerts in six grouped, expandable lists, lets the user acknowledge them, and
 * opens a details dialog for a single alert. Initialize links the control and its
 * AlertDeviceWidget to each other, loads header icons and starts the subscription. showAlert then
 * takes group collections and routes each known group key into its list through
 * UpdateAlertCollection. showAlert, AlertRefresh and the visibility setters check
 * Dispatcher.CheckAccess and re-invoke themselves synchronously on the UI thread, so they can be
 * called from any thread. Clicking an alert reads its condition items from the device before a
 * dialog opens, and Dispose releases the language subscription, device widget and loading image.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using ProLink.Core;
using ProLink.Core.Client;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Threading;
using ProLink.Core.Util;
using Image = System.Windows.Controls.Image;
using ProLink.MessageBox;

namespace ProLink.Controls
{
    /// <summary>
    /// Interaction logic for AlertWidget.xaml
    /// </summary>
    public partial class AlertWidget : ProLinkWidgetControl
    {
        private readonly NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Typed reference to the same object as DeviceWidget, set in Initialize; the detail
        /// dialogs are built from it and Dispose releases it.
        /// </summary>
        private AlertDeviceWidget _AlertDeviceWidget = null;
        /// <summary>
        /// These delegate types match the signatures of the methods below that hand themselves to
        /// Dispatcher.Invoke when called off the UI thread.
        /// </summary>
        private delegate void AlertRefreshDelegate();
        private delegate void SetAlertPannelVisibilityDelegate(Visibility visibility);
        private delegate void SetMessageInfoVisibilityDelegate(Visibility visibility);
        private delegate void SetCheckAllDelegate(bool isChecked);
        private delegate void SetVisibilityDelegate();
        private delegate void ShowAleartDelegate(AlertGroupCollection groupCollection);
        private delegate void UpdateAlertCollectionDelegate(AlertGroup Group, ListBox listbox, Expander expander, Label lblHeader);
        /// <summary>
        /// The loading animation image is kept for the control's lifetime so Dispose can release
        /// it; an image opened with Image.FromFile keeps its file locked until disposed.
        /// </summary>
        private System.Drawing.Image image;

        /// <summary>
        /// Typed view over the base Definition; the getter uses an "as" cast, so it returns null
        /// when Definition holds another type.
        /// </summary>
        public WidgetDefinition WidgetDefinition
        {
            get
            {
                return this.Definition as WidgetDefinition;
            }
            set
            {
                this.Definition = value;
            }
        }

        public AlertWidget()
        {
            this.InitializeComponent();
            // Bindings in the XAML resolve against this control's own properties.
            this.DataContext = this;

        }

        public override void Initialize()
        {
            base.Initialize();
            // Gives the device widget a back reference to this control and keeps a typed copy for
            // the dialogs and Dispose.
            AlertDeviceWidget alArge = this.DeviceWidget as AlertDeviceWidget;
            alArge.AlertWidget = this;
            this._AlertDeviceWidget = alArge;

            // The acknowledge-all button appears only when the device widget's definition sets
            // LoadAckAll; Collapsed also frees the button's layout space.
            if (this.DeviceWidget.Definition.LoadAckAll)
            {
                BtnAckAll.Visibility = Visibility.Visible;
            }
            else
            {
                BtnAckAll.Visibility = Visibility.Collapsed;
            }
            //device widget initializing
            this.DeviceWidget.Initialize();
            // Labels are set before anything is shown so the first frame already uses the current
            // language.
            this.ApplyLables();
            // Update alert image sources
            try
            {
                AlertGroupDefinition criticalAlerts = null;

                // The group named "AlertFailedWidget" supplies the image keys for all four header
                // icons. Each AlertDefinition child is registered through GetORCreateDataItem
                // before Subscribe runs, and children of other types are skipped.
                criticalAlerts = this.DeviceWidget.Device.DeviceConfiguration.GetAlertGroup("AlertFailedWidget");
                if (criticalAlerts != null)
                {
                    foreach (var alert in criticalAlerts.Children)
                    {
                        if (alert is AlertDefinition)
                        {
                            alArge.GetORCreateDataItem(alert as AlertDefinition);
                        }
                    }

                    // Each image source is a key into the application resources. FindResource
                    // throws when a key is missing, so the catch below takes over and the
                    // remaining icons keep their XAML defaults. A resource of another type yields
                    // null through the "as" cast.
                    if (!string.IsNullOrEmpty(criticalAlerts.ErrorStatusImageSource))
                    {
                        this.ImgCritcalAlert.Source = Application.Current.FindResource(criticalAlerts.ErrorStatusImageSource) as ImageSource;
                    }

                    if (!string.IsNullOrEmpty(criticalAlerts.CheckFunctionImageSource))
                    {
                        this.ImgFunctionCheckAlert.Source = Application.Current.FindResource(criticalAlerts.CheckFunctionImageSource) as ImageSource;
                    }

                    if (!string.IsNullOrEmpty(criticalAlerts.MaintenanceImageSource))
                    {
                        this.ImgMaintenanceAlert.Source = Application.Current.FindResource(criticalAlerts.MaintenanceImageSource) as ImageSource;
                    }

                    if (!string.IsNullOrEmpty(criticalAlerts.OutOfSpecificationImageSource))
                    {
                        this.ImgOutOfSpecification.Source = Application.Current.FindResource(criticalAlerts.OutOfSpecificationImageSource) as ImageSource;
                    }
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged, so Initialize still goes on to subscribe and build the
                // views.
                this.log.Error("Exception Captured", ex);
            }

            //subscribe deviceWidget 
            this.DeviceWidget.Subscribe();

            // Both views are applied in turn, so the control starts in the short view with the
            // toggle button labelled for switching to the detail view.
            this.ShowDetailedView();
            this.ShowShortView();

            // Hides no failure: if the loading image cannot be read, the error is logged and the
            // progress control stays empty.
            this.InitializeInProgressANimation();

            // Relabels the control on every language change; the handler is removed in
            // CloseButton_Click and again in Dispose.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;

            // Runs each time the control is loaded into the visual tree, returning the alert list
            // to its top.
            this.Loaded += new RoutedEventHandler(MCAlertWidget_Loaded);
        }

        private void MCAlertWidget_Loaded(object sender, RoutedEventArgs e)
        {
            this.ScrollList.ScrollToHome();
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            // The close request goes out before the language handler is removed, so no relabelling
            // follows the close.
            this.OnRequestCloseDeviceWidget();
            Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
        }

        /// <summary>
        /// Despite its name, this handles a Button click; any sender that is not a Button is
        /// ignored.
        /// </summary>
        private void checkBoxAckAll_Checked(object sender, RoutedEventArgs e)
        {
            var widget = sender as Button;
            if (widget == null)
            {
                return;
            }
            
            // Focus moves to the button before the device operation starts.
            widget.Focus();

            // One operation acknowledges every alert; the lists are then refreshed so their rows
            // redraw with the new acknowledged state.
            this.DeviceWidget.ExecuteOperation("AcknowledgeAllOperation");

            // Refresh
            this.AlertRefresh();
        }

        private void btnChecked_Click(object sender, RoutedEventArgs e)
        {
            var Button = sender as ToggleButton;
            // The row's toggle button carries its Alert in Tag; when Tag is not an Alert, nothing
            // happens.
            Alert alert = Button.Tag as Alert;

            if (alert != null)
            {
                // The lists refresh first. The conditions for this one alert are then read into
                // its LstAlertCondition, so the dialog opened below already has them.
                this.AlertRefresh();

                AlertCollection alertCollection = new AlertCollection();
                alertCollection.Add(alert);
                this.UpdateAlertCondition(alertCollection);
            }
            if (alert != null && this.Container != null)
            {
                // A dialog opens only when the container resolves a Window registered under the
                // name "Shell"; that window becomes the dialog's parent.
                var shell = this.Container.Resolve(typeof(Window), "Shell") as Window;
                if (shell != null)
                {
                    // Only the alert whose definition name equals "Register5589Bit14" gets the
                    // configuration popup. Every other alert gets the detailed view. ShowDialog
                    // blocks until the dialog closes.
                    if (alert.Definition.Name == "Register5589Bit14")
                    {
                        new ConfigAlertPopupView(alert, this._AlertDeviceWidget, this._AlertDeviceWidget.ResourceProvider, Context) { ParentWindow = shell, Owner = ProlinkWindowOwner.WindowOwner}.ShowDialog();
                    }
                    else
                    { 
                            new AlertDetailedView(alert, this._AlertDeviceWidget, this._AlertDeviceWidget.ResourceProvider, Context) { ParentWindow = shell, Owner = ProlinkWindowOwner.WindowOwner }.ShowDialog();
                    }
                }
            }
        }

        private void lstButton_Click(object sender, RoutedEventArgs e)
        {
            // OriginalSource is used because this handler is attached on the ItemsControl for the
            // action buttons' bubbled clicks. A click inside a button whose source is not the Button
            // itself would leave widget null.
            var widget = e.OriginalSource as Button;
            (e.OriginalSource as Button).Focus();

            // Each action button carries its AlertActionDefinition in Tag.
            AlertActionDefinition tag = widget.Tag as AlertActionDefinition;

            string action = string.Empty;

            // A button counts as an acknowledge button when its ButtonType equals the localized
            // "Acknowledge" text. In that case the definition's Name is executed and the button is
            // disabled so the acknowledgement cannot be sent twice. Any other button executes its
            // Action. The comparison uses the current language, so ButtonType must hold text in
            // that language to match.
            if (tag.ButtonType != "" && tag.ButtonType == Context.ResourceProvider.GetString("Acknowledge"))
            {
                action = tag.Name;
                widget.IsEnabled = false;
            }
            else
            {
                action = tag.Action;
            }

            // The operation's result is not checked here; the button was already disabled above
            // for acknowledge actions.
            DeviceWidget.ExecuteOperation(action);
        }

        /// <summary>
        /// The view toggle button switches to the detail templates when checked and back to the
        /// short templates when unchecked.
        /// </summary>
        private void btnView_Checked(object sender, RoutedEventArgs e)
        {
            this.ShowDetailedView();
        }

        private void btnView_Unchecked(object sender, RoutedEventArgs e)
        {
            this.ShowShortView();
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The checkbox that raised the event carries its Alert in Tag. The alert definition's
            // AcknowledgeItemName is the name of the operation that acknowledges it.
            var checkbox = e.OriginalSource as CheckBox;
            (sender as CheckBox).Focus();

            string acknowledgeItemName = (checkbox.Tag as Alert).Definition.AcknowledgeItemName.ToString();

            // The checkbox is disabled only when the operation reports success. A failed
            // acknowledgement leaves it enabled so the user can try again.
            if (this.DeviceWidget.ExecuteOperation(acknowledgeItemName))
            {
                checkbox.IsEnabled = false;
            }

            // Refreshing the lists rebuilds the rows, and each rebuilt checkbox reads its label
            // again in chkAcknowledge_Loaded.
            this.AlertRefresh();
        }

        /// <summary>
        /// Runs whenever a row's checkbox loads. Its label follows the alert's Acknowledged value
        /// at that moment, so rows rebuilt by a refresh show the current state.
        /// </summary>
        private void chkAcknowledge_Loaded(object sender, RoutedEventArgs e)
        {
            CheckBox chkAcknowledge_ = sender as CheckBox;
            Alert alert = chkAcknowledge_.Tag as Alert;

            if (alert.Acknowledged)
            {
                chkAcknowledge_.Content = Context.ResourceProvider.GetString("Acknowledged");
            }
            else
            {
                chkAcknowledge_.Content = Context.ResourceProvider.GetString("Acknowledge");
            }
        }

        public void showAlert(AlertGroupCollection groupCollection)
        {
            // Off the UI thread, the method re-invokes itself through Dispatcher.Invoke, which
            // blocks the caller until the update has run.
            if (this.Dispatcher.CheckAccess())
            {
                // An empty collection hides the whole alert panel and shows the "no active alerts"
                // message instead.
                if (groupCollection.Count != 0)
                {
                    //CLEAR LISTS FIRST BEFORE ADDING AGAIN IS IN UPDATE FUNCTION
                    try
                    {
                        // Six fixed group keys each map to one list, expander and header label. A
                        // key missing from this update collapses that group's expander, so groups
                        // that drop out of the collection disappear from the panel.
                        if (groupCollection.Contains("AlertFailedWidget"))
                        {
                            this.UpdateAlertCollection(groupCollection["AlertFailedWidget"],
                                                        this.CritcalAlertList, this.CritcalAlertExp, this.LblCritcalAlertExpHeader);
                        }
                        else
                        {
                            this.CritcalAlertExp.Visibility = Visibility.Collapsed;
                        }


                        if (groupCollection.Contains("AlertMaintenanceWidget"))
                        {
                            this.UpdateAlertCollection(groupCollection["AlertMaintenanceWidget"],
                                                                this.MaintenanceAlertList, this.MaintenanceAlertExp, this.LblMaintenanceAlertExpHeader);

                        }
                        else
                        {
                            this.MaintenanceAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertAdvisoryWidget"))
                        {
                            this.UpdateAlertCollection(groupCollection["AlertAdvisoryWidget"],
                                                                this.AdvisoryAlertList, this.AdvisoryAlertExp, this.LblAdvisoryAlertExpHeader);

                        }
                        else
                        {
                            this.AdvisoryAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertFunctionCheckWidget"))
                        {
                            this.UpdateAlertCollection(groupCollection["AlertFunctionCheckWidget"],
                                                                this.FunctionCheckAlertList, this.FunctionCheckAlertExp, this.LblFunctionCheckAlertExpHeader);

                        }
                        else
                        {
                            this.FunctionCheckAlertExp.Visibility = Visibility.Collapsed;
                        }
                        if (groupCollection.Contains("AlertOutofSpecificationWidget"))
                        {
                            this.UpdateAlertCollection(groupCollection["AlertOutofSpecificationWidget"],
                                                                this.OutOfSpecificationAlertList, this.OutOfSpecificationAlertExp, this.LblOutOfSpecificationAlertExpHeader);


                        }
                        else
                        {
                            this.OutOfSpecificationAlertExp.Visibility = Visibility.Collapsed;
                        }

                        if (groupCollection.Contains("OtherAlertsSpecification"))
                        {
                            this.UpdateAlertCollection(groupCollection["OtherAlertsSpecification"],
                                                        this.OtherAlertList, this.OtherAlertExp, this.LblOtherAlertExpHeader);


                        }
                        else
                        {
                            this.OtherAlertExp.Visibility = Visibility.Collapsed;
                        }

                    }
                    catch (Exception ex)
                    {
                        // An exception stops the remaining groups for this update, but the panel
                        // is still switched to visible below.
                        this.log.Error("Exception occurred while Alert generated", ex);
                    }
                    // After the first non-empty update, the loading indicator gives way to the
                    // lists and the button row.
                    this.SetVisibilility();
                    this.SetAlertPannelVisibilility(Visibility.Visible);
                    this.SetMessageInfoVisibilility(Visibility.Collapsed);
                }
                else
                {
                    this.SetAlertPannelVisibilility(System.Windows.Visibility.Collapsed);
                    this.SetMessageInfoVisibilility(System.Windows.Visibility.Visible);
                }

            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertWidget.ShowAleartDelegate(this.showAlert), groupCollection);
            }
        }

        public void SetCheckAckAll(Boolean isChecked)
        {
            if (!BtnAckAll.Dispatcher.CheckAccess())
            {
                BtnAckAll.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertWidget.SetCheckAllDelegate(this.SetCheckAckAll), isChecked);
                return;
            }
        }

        /// <summary>
        /// Any subscription event simply redraws the six lists so the bound rows re-read their
        /// alerts.
        /// </summary>
        public void OnSubscribe(SubscriptionEvent eventArgs)
        {
            this.AlertRefresh();
        }

        /// <summary>
        /// Runs at initialization and again on each language change, reading every visible caption
        /// from the resource provider.
        /// </summary>
        private void ApplyLables()
        {
            BtnView.Content = Context.ResourceProvider.GetString("DetailView");
            this.TxtblkNoAlerts.Text = Context.ResourceProvider.GetString("NoActiveAlerts");
            this.LblMessageInfo.Content = Context.ResourceProvider.GetString("NoActiveAlerts");
            this.TxtStatus.Text = Context.ResourceProvider.GetString("LoadingAlerts");
            BtnAckAll.Content = Context.ResourceProvider.GetString("AckAll");

            string actives = Context.ResourceProvider.GetString("Active");
            // The chained assignment puts the same "Active" caption on all six group headers.
            this.OutOfSpecificationAlertNoActive.Text = FunctionCheckAlertNoActive.Text = CritcalAlertNoActive.Text = MainTxtNoActive.Text =
            AdvisoryTxtNoActive.Text = OtherTxtNoActive.Text = actives;

            string ackStates = Context.ResourceProvider.GetString("AcknowledgeState");
            // The acknowledge-state caption is set on five group headers.
            this.OutOfSpecificationAlertNoAck.Text = FunctionCheckAlertNoAck.Text = CritcalAlertNoAck.Text = MainTxtNoAck.Text =
            AdvisoryTxtNoAck.Text = ackStates;

            
        }
        private void ResourceProvider_LanguageChanged(string culture)
        {
            this.ApplyLables();
        }

        private void InitializeInProgressANimation()
        {
            try
            {
                // The path is resolved through ProLinkPath. Image.FromFile throws when the file is
                // missing or unreadable, and the catch below then logs the error.
                image = System.Drawing.Image.FromFile(ProLinkPath.GetAbsoultePath("Images\\LoadingAlerts.gif"));
                if (image!= null)
                {
                    ImgProgress.LoadImage(image as Bitmap);
                }
            }
            catch (Exception ex)
            {
                this.log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Hides the progress image and status text, and shows the list border and the button row,
        /// in one UI-thread step.
        /// </summary>
        private void SetVisibilility()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.ImgProgress.Visibility = this.TxtStatus.Visibility = Visibility.Collapsed;
                this.BdrListBox.Visibility = this.stkButtons.Visibility = Visibility.Visible;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertWidget.SetVisibilityDelegate(this.SetVisibilility));
            }
        }

        /// <summary>
        /// Items.Refresh regenerates each list's rows, so their templates re-read alert state such
        /// as Acknowledged without the collections being replaced.
        /// </summary>
        public void AlertRefresh()
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.CritcalAlertList.Items.Refresh();
                this.MaintenanceAlertList.Items.Refresh();
                this.AdvisoryAlertList.Items.Refresh();
                this.FunctionCheckAlertList.Items.Refresh();
                this.OutOfSpecificationAlertList.Items.Refresh();
                this.OtherAlertList.Items.Refresh();
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertWidget.AlertRefreshDelegate(this.AlertRefresh));
            }
        }

        /// <summary>
        /// Applies the short template to all six lists. FindResource throws when the template key
        /// is missing from the resources.
        /// </summary>
        private void ShowShortView()
        {
            this.CritcalAlertList.ItemTemplate =  this.MaintenanceAlertList.ItemTemplate =
              this.FunctionCheckAlertList.ItemTemplate = this.OutOfSpecificationAlertList.ItemTemplate =
              this.AdvisoryAlertList.ItemTemplate = this.OtherAlertList.ItemTemplate = this.FindResource("AlertTemplateShortView") as DataTemplate;

            BtnView.Content = Context.ResourceProvider.GetString("DetailView");

            // The per-group header grids become visible in the short view.
            this.OutOfSpecificationAlertgGrd.Visibility = this.FunctionCheckAlertgGrd.Visibility =
                this.AdvisoryAlertGrd.Visibility = this.MaintenanceAlertGrd.Visibility =
                this.CritcalAlertgGrd.Visibility = this.OtherAlertGrd.Visibility = Visibility.Visible;


            // The "Active" captions of all six groups are shown alongside the short rows.
            this.OutOfSpecificationAlertNoActive.Visibility = this.FunctionCheckAlertNoActive.Visibility =
            this.CritcalAlertNoActive.Visibility = this.MainTxtNoActive.Visibility =
            this.AdvisoryTxtNoActive.Visibility = this.OtherTxtNoActive.Visibility = Visibility.Visible;


            // The acknowledge-state captions are shown on the five headers that have them.
            this.OutOfSpecificationAlertNoAck.Visibility = this.FunctionCheckAlertNoAck.Visibility =
            this.CritcalAlertNoAck.Visibility = this.MainTxtNoAck.Visibility =
            this.AdvisoryTxtNoAck.Visibility = Visibility.Visible;
        }

        private void ShowDetailedView()
        {
            // Applies the detail template to all six lists; the toggle button's caption then
            // offers a way back to the overview.
            this.CritcalAlertList.ItemTemplate = this.MaintenanceAlertList.ItemTemplate =
            this.FunctionCheckAlertList.ItemTemplate = this.OutOfSpecificationAlertList.ItemTemplate =
            this.AdvisoryAlertList.ItemTemplate = this.OtherAlertList.ItemTemplate = this.FindResource("AlertTemplateDetailView") as DataTemplate;

            BtnView.Content = Context.ResourceProvider.GetString("Overview");

            // Hidden keeps the header grids' layout space while they are invisible. The captions
            // below use Collapsed, which also frees their space.
            this.OutOfSpecificationAlertgGrd.Visibility = this.FunctionCheckAlertgGrd.Visibility =
                this.AdvisoryAlertGrd.Visibility = this.MaintenanceAlertGrd.Visibility =
                this.CritcalAlertgGrd.Visibility = this.OtherAlertGrd.Visibility = Visibility.Hidden;


            this.OutOfSpecificationAlertNoActive.Visibility = this.FunctionCheckAlertNoActive.Visibility =
            this.CritcalAlertNoActive.Visibility = this.MainTxtNoActive.Visibility =
            this.AdvisoryTxtNoActive.Visibility = this.OtherTxtNoActive.Visibility = Visibility.Collapsed;


            this.OutOfSpecificationAlertNoAck.Visibility = this.FunctionCheckAlertNoAck.Visibility =
            this.CritcalAlertNoAck.Visibility = this.MainTxtNoAck.Visibility =
            this.AdvisoryTxtNoAck.Visibility = Visibility.Collapsed;
        }
        
        /// <summary>
        /// For each alert, this looks up its device data item by name. Alerts whose item is not an
        /// NDDADataItemDefinition, or whose AlertConditions element is missing or empty, are
        /// skipped and keep their current conditions.
        /// </summary>
        public void UpdateAlertCondition(AlertCollection alertCollection)
        {
            foreach (Alert alert in alertCollection)
            {
                NDDADataItemDefinition item = this.Context.Device.GetDataItemDefinition(alert.Name) as NDDADataItemDefinition;

                if (item != null)
                {
                    AlertConditionsDefinition alertConditionsDefinition = item.GetElement("AlertConditions") as AlertConditionsDefinition;
                    if (alertConditionsDefinition != null && alertConditionsDefinition.Children.Count > 0)
                    {
                        ItemValueResultCollection itemValue = new ItemValueResultCollection();
                        DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
                        ProLink.Core.ItemCollection items = new ProLink.Core.ItemCollection();

                        // Every condition child becomes one item to read, named after the
                        // condition.
                        foreach (AlertConditionDefinition alertCondition in alertConditionsDefinition.Children.OfType<AlertConditionDefinition>())
                        {
                            items.Add(new Item(alertCondition.Name));
                        }

                        // All condition items of one alert are read in a single real-time request.
                        // When the status is not good, the alert's condition list is left as it
                        // was.
                        if (StatusCode.IsGood(this.Context.Device.Read(new OperationContext(IOPriority.RealTime), items, out itemValue, out diagnostics)))
                        {
                            List<ItemValueResult> conditionsSet = new List<ItemValueResult>();

                            // A condition counts as set when its value's text is "1" or, ignoring
                            // case, "true". For example, values 1, "True" and 0 select the first
                            // two.
                            conditionsSet = itemValue.Where(itemvalue => itemvalue.Value.ToString() == "1" || itemvalue.Value.ToString().ToLower() == "true").ToList<ItemValueResult>();

                            List<Alert> alerts = new List<Alert>();


                            foreach (ItemValueResult itemResult in conditionsSet)
                            {
                                // Each set result is mapped back to its condition definition by
                                // item name, and names without a matching definition are dropped.
                                // Every match becomes a new Alert.
                                AlertConditionDefinition alertConditionDefinition = alertConditionsDefinition.GetElement(itemResult.Name) as AlertConditionDefinition;
                                if (alertConditionDefinition != null)
                                {
                                    Alert alert_ = new Alert(alertConditionDefinition, this.Context);
                                    // Only conditions that ask for a hyperlink get their
                                    // resolution text cut into option texts; the others are listed
                                    // with those texts unset.
                                    if(alertConditionDefinition.NeedHyperlink)
                                    {
                                        alert_.NeedsHyperlink = true;
                                       
                                        // A malformed resolution text stops only the filling of
                                        // this condition's option texts; the condition is still
                                        // listed and the loop goes on.
                                        try
                                        {
                                            if (!string.IsNullOrEmpty(alertConditionDefinition.Resolution))
                                            {
                                                // The condition named "Register5592Bit3" uses a
                                                // three-part split of its first line; every other
                                                // condition uses the two-part split below.
                                                if (alertConditionDefinition.Name.ToString() == "Register5592Bit3")
                                                {
                                                    string[] ResolutionArr = this.Context.Device.ResourceProvider.GetString(alertConditionDefinition.Resolution).Split('\n');

                                                    // Drops the last character of the first resolution
                                                    // line, then cuts that text into three parts. The
                                                    // parts cover characters 0 to 30, 32 to 78 and 80 to
                                                    // 124, so characters 31 and 79 are skipped. If the
                                                    // line is too short, Substring throws and the catch
                                                    // below leaves the rest of the texts unset.
                                                    alert_.OptionText1 = ResolutionArr[0].Substring(0, ResolutionArr[0].Length - 1).Substring(0,31);
                                                    alert_.OptionText11 = ResolutionArr[0].Substring(0, ResolutionArr[0].Length - 1).Substring(32,47);
                                                    alert_.OptionText12 = ResolutionArr[0].Substring(0, ResolutionArr[0].Length - 1).Substring(80, 45);
                                                    // Here the whole second line becomes OptionText2
                                                    // unchanged, and no third line is read.
                                                    alert_.OptionText2 = ResolutionArr[1].Substring(0, ResolutionArr[1].Length);
                                                }
                                                else
                                                {
                                                    string[] ResolutionArr = this.Context.Device.ResourceProvider.GetString(alertConditionDefinition.Resolution).Split('\n');
                                                    // Drops the last character of the first resolution
                                                    // line, then splits it at index 54 into two parts of
                                                    // 54 and 67 characters. The second and third lines
                                                    // must also exist, or the catch below leaves the rest
                                                    // of the texts unset.
                                                    alert_.OptionText1 = ResolutionArr[0].Substring(0, ResolutionArr[0].Length - 1).Substring(0, 54);
                                                    alert_.OptionText11 = ResolutionArr[0].Substring(0, ResolutionArr[0].Length - 1).Substring(54, 67);
                                                    // In this branch the second line loses its last
                                                    // character, and the third line is copied as it is.
                                                    alert_.OptionText2 = ResolutionArr[1].Substring(0, ResolutionArr[1].Length - 1);
                                                    alert_.OptionText3 = ResolutionArr[2];
                                                }
                                            }
                                        }
                                        catch (Exception ex)
                                        {
                                            this.log.Error("Exception Captured in AlertWidget::Update Alert Condition: " + ex.Message);
                                        }

                                       
                                    }
                                    alerts.Add(alert_);


                                }
                            }

                            // The conditions are sorted by their localized text, so the order
                            // shown follows the current language and not the order they were
                            // defined in.
                            alert.LstAlertCondition = alerts.OrderBy(al => this.Context.ResourceProvider.GetString(al.Text)).ToList();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clearing DataContext and refreshing before assigning the group makes the list bind again
        /// even when the same AlertGroup object arrives twice. Setting a dependency property to its
        /// current value raises no change.
        /// </summary>
        private void UpdateAlertCollection(AlertGroup Group, ListBox listbox, Expander expander, Label lblHeader)
        {
            if (this.Dispatcher.CheckAccess())
            {
                listbox.DataContext = null;
                listbox.Items.Refresh();
                expander.Visibility = Visibility.Visible;

                // The header shows the alert count and then the group's display text; a group with
                // 3 alerts and display text "Maintenance" reads "3 Maintenance".
                lblHeader.Content = Group.Alerts.Count.ToString() + " " + Group.DisplayText.ToString();

                listbox.DataContext = Group;
            }
            else
            {
                // Passes all four arguments through so the re-invoked call on the UI thread
                // updates the same controls.
                this.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new AlertWidget.UpdateAlertCollectionDelegate(this.UpdateAlertCollection), Group, listbox, expander, lblHeader);
            }
        }

        /// <summary>
        /// Shows or hides the alert panel, moving the call to the UI thread first when needed.
        /// </summary>
        private void SetAlertPannelVisibilility(Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.AlertPannel.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertWidget.SetAlertPannelVisibilityDelegate(this.SetAlertPannelVisibilility), visibility);
            }
        }

        /// <summary>
        /// Shows or hides the "no active alerts" message, using the same UI-thread check.
        /// </summary>
        private void SetMessageInfoVisibilility(Visibility visibility)
        {
            if (this.Dispatcher.CheckAccess())
            {
                this.LblMessageInfo.Visibility = visibility;
            }
            else
            {
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new AlertWidget.SetMessageInfoVisibilityDelegate(this.SetMessageInfoVisibilility), visibility);
            }
        }

        /// <summary>
        /// The base class uses this to build the device widget, and Initialize relies on it being
        /// an AlertDeviceWidget.
        /// </summary>
        protected override IDeviceWidget CreateDeviceWidget()
        {
            return new AlertDeviceWidget(this.Context);
        }

        /// <summary>
        /// Each wheel notch scrolls exactly one line, whatever the size of Delta. A delta of 120
        /// moves up one line, while -240 or 0 moves down one line.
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
            // Marking the preview event handled stops the bubbling MouseWheel event, so the
            // ScrollViewer does not scroll a second time by its own amount.
            e.Handled = true;
        }

        protected override void Dispose(bool isDisposable)
        {
            // Releases managed resources only on an explicit dispose. Each field is set to null
            // after release, so a second call skips it.
            if (isDisposable)
            {
                if (Context != null && Context.ResourceProvider != null)
                {
                    Context.ResourceProvider.LanguageChanged -= ResourceProvider_LanguageChanged;
                }

                if (this.WidgetDefinition != null)
                {
                    this.WidgetDefinition.Dispose();
                    // Setting the property to null clears the base Definition as well.
                    this.WidgetDefinition = null;
                }

                if (this._AlertDeviceWidget != null)
                {
                    this._AlertDeviceWidget.Dispose();
                    this._AlertDeviceWidget = null;
                }
                if (this.image != null)
                {
                    this.image.Dispose();
                    this.image = null;
                }
            }

            // The base class is disposed last, after this control's own resources are gone.
            base.Dispose(isDisposable);
        }
    }

}
