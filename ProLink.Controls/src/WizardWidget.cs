/*
 * Hosts a multi-page wizard. Initialize reads the "Startup" widget set from the definition, queues
 * one WidgetData per launch entry in a linked list, and shows the first page in WidgetPlaceHolder.
 * The Back, Next, Skip, Finish and Cancel buttons move _CurrentWidget along that list, build a
 * page's widget through DeviceControlFactory the first time it is reached, and step past pages
 * whose IncludeIf feature set does not match the device. After each move, SetButtonState works out
 * the buttons' enabled and visible states from the node's position and its launch definition, and
 * several hard-coded page names then override those states. Pages that implement IWizardWidget are
 * told of each button press, can refuse Next, Skip, Cancel and Finish, and can set the buttons
 * through the thread-marshalling setters.
 */
namespace ProLink.Controls
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Windows.Controls;
    using ProLink.UI;
    using ProLink.Core.Client;
    using ProLink.Core.Configuration;
    using ProLink.Core.UI;
    using ProLink.Core;
    using ProLink.MessageBox;


    /// <summary>
    /// Interaction logic for WizardWidget.xaml
    /// </summary>
    public partial class WizardWidget : ProLinkWidgetControl, ILocalizable, IWizardContainer
    {
        /// <summary>
        /// Set when any launch entry has CancelButtonToCloseLabel, and nothing here clears it, so
        /// from then on ApplyLabel gives the Cancel button the "Close" string on every refresh and
        /// language change.
        /// </summary>
        private bool _changeCancelLabel;


        private NLog.Logger log = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Extra buttons created by SetButtonState for pages with InsertNewButton, keyed by the
        /// button's Name, which is the NewButtonLabel resource key. The key check keeps one button
        /// per label even when several pages ask for it. Nothing in this class removes entries, so
        /// an added button stays in ButtonPanel and is only shown, hidden or toggled.
        /// </summary>
        private Dictionary<string, IProLinkControl> _ControlDictionary = new Dictionary<string,IProLinkControl>();
        /// <summary>
        /// Wizard pages in launch order. Each WidgetData starts with only LaunchWidgetDef set.
        /// LaunchWidget fills in WidgetDef and Widget when the page is first shown, so a null
        /// Widget marks a page that has never been built.
        /// </summary>
        private LinkedList<WidgetData> _WidgetList = new LinkedList<WidgetData>();
        /// <summary>
        /// Node of the page now on screen. It is null until LaunchFirst runs, and also when the
        /// list is empty. Its Next and Previous links decide the default Back, Next and Finish
        /// states.
        /// </summary>
        private LinkedListNode<WidgetData> _CurrentWidget;

        public WizardWidget()
        {
            InitializeComponent();
            // Labels and maximizing wait until the control is loaded. The handler reads
            // _CurrentWidget.Value, so Initialize must already have launched a first page by then.
            Loaded += WizardWidget_Loaded;

        }

        /// <summary>
        /// Attached in Initialize so the button captions follow a language switch. The culture
        /// argument is not used, because ApplyLabel reads the strings for the current language from
        /// the resource provider.
        /// </summary>
        void ResourceProvider_LanguageChanged(string culture)
        {
            ApplyLabel();
        }

        void WizardWidget_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {

            ApplyLabel();

            // Only a concrete Widget exposes WidgetDefinition, so pages built as some other
            // IWidget type give null here and are left as they are. A page whose Target is "Popup"
            // is never maximized.
            Widget launchedWidgetView = _CurrentWidget.Value.Widget as Widget;
            if (launchedWidgetView != null && (!launchedWidgetView.WidgetDefinition.Target.Equals("Popup")))
            {
                launchedWidgetView.IsWidgetMaximized();
            }
            
            
        }

        #region ProLinkWidgetControl Members
        /// <summary>
        /// The page list must be filled before LaunchFirst runs, because LaunchFirst starts from
        /// _WidgetList.First. The language handler is attached only after the first page has been
        /// shown.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();
            // If the definition has no "Startup" element, or it is of another type, the list stays
            // empty and LaunchFirst finds no node to show.
            WidgetSetDefinition wsd = Definition.GetElement("Startup") as WidgetSetDefinition;
            if (wsd != null)
            {
                // Only LaunchWidgetDefinition children are queued, one page each, in document
                // order. Other child types under the set are ignored.
                foreach (LaunchWidgetDefinition wd in wsd.Children.OfType<LaunchWidgetDefinition>())
                {
                    WidgetData widgetData =  new WidgetData();

                    widgetData.LaunchWidgetDef = wd;
                    _WidgetList.AddLast(widgetData);
                    // One entry with this flag is enough to change the Cancel caption for the
                    // whole wizard, not just for its own page.
                    if (wd.CancelButtonToCloseLabel)
                    {
                        _changeCancelLabel = true;
                    }

                    // ApplyLabel and the margin parsing sit inside the loop, so they run once per
                    // entry with the same inputs. The final pass sees _changeCancelLabel as set by
                    // every entry.
                    ApplyLabel();

                    if (!string.IsNullOrWhiteSpace(Definition.Margin))
                    {
                        string[] margins = Definition.Margin.Split(',');
                        WidgetPlaceHolder.Margin = new System.Windows.Thickness(Convert.ToDouble(margins[0]), Convert.ToDouble(margins[1]), Convert.ToDouble(margins[2]), Convert.ToDouble(margins[3]));
                    }
                }


                // For a set flagged IsMcWizard the outer border brush becomes transparent. The
                // frame disappears visually, but its thickness and the layout stay the same.
                if (wsd.IsMcWizard)
                {
                    WizardBorder.BorderBrush = System.Windows.Media.Brushes.Transparent;
                }
            }

            LaunchFirst();
            // Attached after the first page is shown. ApplyLabel then runs again on each language
            // change.
            Context.ResourceProvider.LanguageChanged += ResourceProvider_LanguageChanged;
        }
        #endregion

        #region Wizard Container
        /// <summary>
        /// Rewrites all five captions from the resource provider. It runs during Initialize, on
        /// Loaded and on every language change, so any caption set elsewhere is overwritten at
        /// those points.
        /// </summary>
        public void ApplyLabel()
        {
            btnSkip.Content = Context.ResourceProvider.GetString("Skip");
            btnNext.Content = Context.ResourceProvider.GetString("Next");
            btnBack.Content = Context.ResourceProvider.GetString("Back");
            btnFinish.Content = Context.ResourceProvider.GetString("Finish");
            if (!_changeCancelLabel)
            {
                btnCancel.Content = Context.ResourceProvider.GetString("Cancel");
            }
            else
            {
                btnCancel.Content = Context.ResourceProvider.GetString("Close");
            }
        }

        /// <summary>
        /// Returns to the head of the list and shows it, then applies the default button states,
        /// then the page-specific overrides. An exception from LaunchWidget is logged and the
        /// button update still runs. OnFinish also calls this to restart the wizard.
        /// </summary>
        public void LaunchFirst()
        {
            try
            {
                _CurrentWidget = _WidgetList.First;
                if (_CurrentWidget != null)
                {
                    this.LaunchWidget(_CurrentWidget.Value);
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
            // This has to run before the name checks below, because those checks overwrite the
            // Next and Finish states it sets.
            SetButtonState();


            // The task-selection page always allows Next and blocks Finish, wherever it sits in
            // the list.
            if (_CurrentWidget.Value.LaunchWidgetDef.Name == "CommissioningWizardTaskSelection")
            {
                btnNext.IsEnabled = true;
                btnFinish.IsEnabled = false;
            }
            // The operating-mode selection page gets the reverse of the task-selection page:
            // Finish is on and Next is off.
            if (_CurrentWidget.Value.LaunchWidgetDef.Name == "OperatingModeWidgetSelection")
            {
                btnNext.IsEnabled = false;
                btnFinish.IsEnabled = true;
            }
            // This check comes last, so a page definition with IsWizardButtonEnable false disables
            // Next and Finish even on the two named pages above.
            if (!_CurrentWidget.Value.WidgetDef.IsWizardButtonEnable)
            {
                btnNext.IsEnabled = false;
                btnFinish.IsEnabled = false;
            }

        }

        /// <summary>
        /// Can be called from any thread. Off the UI thread it calls itself again through
        /// Dispatcher.Invoke, which blocks the caller until the UI thread has applied the value.
        /// SetCloseButtonState, SetFinishButtonState, SetStartButtonState, SetButtonStateAll and
        /// SetButtonVisibility use the same pattern.
        /// </summary>
        public void SetBackButtonState(bool isEnabled)
        {
            if (Dispatcher.CheckAccess())
                btnBack.IsEnabled = isEnabled;
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetBackButtonStateDelegate(SetBackButtonState), isEnabled);
        }

        /// <summary>
        /// This enables or disables btnCancel, whose caption may read either Cancel or Close.
        /// </summary>
        public void SetCloseButtonState(bool isEnabled)
        {
            if (Dispatcher.CheckAccess())
                btnCancel.IsEnabled = isEnabled;
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetCloseButtonStateDelegate(SetCloseButtonState), isEnabled);
        }

        public void SetFinishButtonState(bool isEnabled)
        {
            if (Dispatcher.CheckAccess())
                btnFinish.IsEnabled = isEnabled;
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetFinishButtonStateDelegate(SetFinishButtonState), isEnabled);
        }

        /// <summary>
        /// Targets one of the extra buttons in _ControlDictionary by name. An unknown name, or an
        /// entry that is not a ProLinkButton, is ignored without error. The built-in buttons cannot
        /// be reached this way.
        /// </summary>
        public void SetStartButtonState(bool isEnabled, string controlName)
        {
            if (Dispatcher.CheckAccess())
            {
                if (_ControlDictionary.ContainsKey(controlName))
                {
                    ProLinkButton buttonControl = _ControlDictionary[controlName] as ProLinkButton;
                    if (buttonControl != null)
                    {
                        buttonControl.IsEnabled = isEnabled;
                    }
                }
            }
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetStartButtonStateDelegate(SetStartButtonState), isEnabled, controlName);
        }

        /// <summary>Back and Next only (the calibration steps' form): the Finish button keeps its state.</summary>
        public void SetButtonState(bool BackButtonState, bool NextButtonState)
        {
            // On the UI thread this passes btnFinish's current value to the three-argument
            // overload, so that overload's Step4FieldBaselineWidget rule still applies to Next.
            // Off the UI thread it marshals through an Action lambda and blocks until the call
            // completes.
            if (Dispatcher.CheckAccess())
                SetButtonState(BackButtonState, NextButtonState, btnFinish.IsEnabled);
            else
                Dispatcher.Invoke(new System.Action(() => SetButtonState(BackButtonState, NextButtonState)));
        }

        /// <summary>
        /// Back and Finish always take the arguments. Next takes its argument on every page except
        /// "Step4FieldBaselineWidget": there, while the device reports IsNextButtonDisable, Next is
        /// forced off. This overload reads _CurrentWidget, so a page must already be current.
        /// </summary>
        public void SetButtonState(bool BackButtonState, bool NextButtonState, bool FinishButtonState)
        {
            if (Dispatcher.CheckAccess())
            {
                btnBack.IsEnabled = BackButtonState;
                
                // Example: on Step4FieldBaselineWidget with IsNextButtonDisable true,
                // SetButtonState(true, true, false) leaves Back on, Next off and Finish off. On
                // any other page the same call turns Next on.
                if (Context.Device.IsNextButtonDisable && _CurrentWidget.Value.LaunchWidgetDef.Name == "Step4FieldBaselineWidget")
                {
                    btnNext.IsEnabled = false;
                    
                }
                else
                {
                    btnNext.IsEnabled = NextButtonState;
                }
                btnFinish.IsEnabled = FinishButtonState;
            }
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetButtonStateDelegate(SetButtonState), BackButtonState, NextButtonState, FinishButtonState);
        }

        /// <summary>
        /// Only hides the export text; LaunchNext shows it when it reaches "BaseLineReportWidget".
        /// Unlike the setters around it, this does not marshal, so it has to be called on the UI
        /// thread.
        /// </summary>
        public void ShowHideExportMesage()
        {
            tbExport.Visibility = System.Windows.Visibility.Collapsed;
        }

        /// <summary>
        /// Sets all four enabled states exactly as given, with none of the page-name rules of the
        /// three-argument SetButtonState. Cancel is left untouched.
        /// </summary>
        public void SetButtonStateAll(bool BackButtonState, bool NextButtonState, bool FinishButtonState, bool SkipButtonState)
        {
            if (Dispatcher.CheckAccess())
            {
                btnBack.IsEnabled = BackButtonState;
                btnNext.IsEnabled = NextButtonState;
                btnFinish.IsEnabled = FinishButtonState;
                btnSkip.IsEnabled = SkipButtonState;
            }
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetButtonStateAllDelegate(SetButtonStateAll), BackButtonState, NextButtonState, FinishButtonState, SkipButtonState);
        }




        /// <summary>
        /// The argument order here is Back, Next, Skip, Finish, while SetButtonStateAll uses Back,
        /// Next, Finish, Skip, so mixing the two swaps Skip and Finish. True means Visible and
        /// false means Collapsed, so a hidden button takes no space in the panel.
        /// </summary>
        public void SetButtonVisibility(bool BackButtonState, bool NextButtonState, bool SkipButtonState, bool FinishButtonState)
        {
            if (Dispatcher.CheckAccess())
            {
                if (BackButtonState)
                {
                    btnBack.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnBack.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (NextButtonState)
                {
                    btnNext.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnNext.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (SkipButtonState)
                {
                    btnSkip.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnSkip.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (FinishButtonState)
                {
                    btnFinish.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnFinish.Visibility = System.Windows.Visibility.Collapsed;
                }
            }
            else
                Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, new SetButtonVisibilityDelegate(SetButtonVisibility), BackButtonState, NextButtonState, SkipButtonState, FinishButtonState);
        }

        /// <summary>
        /// Default rules built from the current node's position and its LaunchWidgetDef flags. They
        /// are applied in a fixed order, and later flags override earlier results. Callers that
        /// need page-specific states set them after this returns, because this method would
        /// overwrite them. Nothing happens when no page is current.
        /// </summary>
        internal void SetButtonState()
        {
            if (_CurrentWidget != null)
            {
                // Position decides Next versus Finish. A node with a successor gets Next on and
                // Finish off; the last node gets the reverse. Example: in a three-page list the
                // middle page gets Back on, Next on and Finish off.
                if (_CurrentWidget.Next != null)
                {
                    btnNext.IsEnabled = true;
                    btnFinish.IsEnabled = false;
                }
                else
                {
                    btnNext.IsEnabled = false;
                    btnFinish.IsEnabled = true;
                }

                if (_CurrentWidget.Previous != null)
                {
                    btnBack.IsEnabled = true;
                }
                else
                {
                    btnBack.IsEnabled = false;
                }

                // The Enable flags below can only turn buttons off. They never enable a button
                // that the position rule has disabled.
                if (!_CurrentWidget.Value.LaunchWidgetDef.EnableFinishButton)
                    btnFinish.IsEnabled = false;

                // Skip and Next share one slot: a page that shows Skip hides Next, and the
                // reverse. A VisibleNextButton of false then hides Next even when Skip is hidden
                // too, which leaves neither button visible.
                if (!_CurrentWidget.Value.LaunchWidgetDef.VisibleSkipButton)
                {
                    btnSkip.Visibility = System.Windows.Visibility.Collapsed;
                    btnNext.Visibility = System.Windows.Visibility.Visible;
                }
                else
                {
                    btnSkip.Visibility = System.Windows.Visibility.Visible;
                    btnNext.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (!_CurrentWidget.Value.LaunchWidgetDef.VisibleNextButton)
                {
                    btnNext.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (_CurrentWidget.Value.LaunchWidgetDef.HideAllButtons)
                {
                    ButtonPanel.Visibility = System.Windows.Visibility.Collapsed;
                }
                if (!_CurrentWidget.Value.LaunchWidgetDef.EnableCancelButton)
                {
                    btnCancel.IsEnabled = false;
                }
                if (!_CurrentWidget.Value.LaunchWidgetDef.EnableBackButton)
                {
                    btnBack.IsEnabled = false;
                }
                if (!_CurrentWidget.Value.LaunchWidgetDef.EnableNextButton)
                {
                    btnNext.IsEnabled = false;
                }
                if (!_CurrentWidget.Value.LaunchWidgetDef.VisibleFinishButton)
                {
                    btnFinish.Visibility = System.Windows.Visibility.Collapsed;
                }
                // Back's visibility is set both ways from VisibleBackButton, so, unlike the other
                // Visible flags, it also restores Back after an earlier page hid it.
                if (!_CurrentWidget.Value.LaunchWidgetDef.VisibleBackButton)
                {
                    btnBack.Visibility = System.Windows.Visibility.Collapsed;
                }

                if (_CurrentWidget.Value.LaunchWidgetDef.VisibleBackButton)
                {
                    btnBack.Visibility = System.Windows.Visibility.Visible;
                }

                if (_CurrentWidget.Value != null)
                {
                    // A page with InsertNewButton shows every extra button created so far, not
                    // only its own, and a page without it hides all of them. A button is
                    // registered only when its name is not yet a key, so revisiting the page adds
                    // no second button.
                    if (_CurrentWidget.Value.LaunchWidgetDef.InsertNewButton)
                    {
                        VisibibilityOfCreatedControls(true);
                        if (_CurrentWidget.Value.LaunchWidgetDef.NewButtonLabel != null)
                        {
                            ProLinkButton newButton = new ProLinkButton();
                            newButton.Name = _CurrentWidget.Value.LaunchWidgetDef.NewButtonLabel;
                            if (!_ControlDictionary.ContainsKey(newButton.Name))
                            {
                                newButton.Click += new System.Windows.RoutedEventHandler(btn_Click);
                                newButton.Content = Context.ResourceProvider.GetString(_CurrentWidget.Value.LaunchWidgetDef.NewButtonLabel);
                                newButton.MinWidth = 75;
                                newButton.Margin = new System.Windows.Thickness(8, 0, 0, 0);
                                // NewButtonPosition is an index into ButtonPanel's children. With
                                // five children, position 5 appends the button, while position 6
                                // is skipped: the button is neither inserted nor registered, so
                                // the same attempt repeats on each later call.
                                if (_CurrentWidget.Value.LaunchWidgetDef.NewButtonPosition <= ButtonPanel.Children.Count)
                                {
                                    ButtonPanel.Children.Insert(_CurrentWidget.Value.LaunchWidgetDef.NewButtonPosition, newButton);
                                    _ControlDictionary.Add(newButton.Name, newButton);
                                }

                            }
                        }
                    }
                    else
                    {
                        VisibibilityOfCreatedControls(false);
                    }
                }
            }
        }

        /// <summary>
        /// Forwards the extra button's Name to the current page's device widget as an event name
        /// through ExecuteEvent. The widget is looked up by the page's WidgetDef name. If Context
        /// has no widget under that name, the click does nothing.
        /// </summary>
        void btn_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            IDeviceWidget wizardWidget = Context.GetWidget(_CurrentWidget.Value.WidgetDef.Name);
            if (wizardWidget != null)
            {
                ProLinkButton tButton = sender as ProLinkButton;
                if (tButton != null)
                {
                    wizardWidget.ExecuteEvent(tButton.Name);
                }
            }
        }

        /// <summary>
        /// Sets Enabled on one registered extra control by name. Unknown names and null entries are
        /// ignored.
        /// </summary>
        public void EnableDisableControl(string contrlName, Boolean enable)
        {
            if (_ControlDictionary.ContainsKey(contrlName))
            {
                IProLinkControl widgetControl = _ControlDictionary[contrlName];
                if (widgetControl != null)
                {
                    widgetControl.Enabled = enable;
                }
            }
        }

        /// <summary>
        /// Applies one visibility to every registered extra control at once. Nothing here tracks
        /// which page created which control.
        /// </summary>
        public void VisibibilityOfCreatedControls(Boolean visible)
        {
            foreach(IProLinkControl userControl in _ControlDictionary.Values)
            {       
                if (userControl != null)
                {
                    userControl.Visible = visible;
                }
            }
        }

        public void VisibleControl(string contrlName, bool visib)
        {
            if (_ControlDictionary.ContainsKey(contrlName))
            {
                IProLinkControl widgetControl = _ControlDictionary[contrlName];
                if (widgetControl != null)
                {
                    widgetControl.Enabled = false;
                }
            }
        }

        /// <summary>
        /// Moves one node forward and shows that page; it does nothing on an empty list or on the
        /// last page. LaunchWidget calls back into this method when a page is excluded or has no
        /// definition, so one click can pass several pages. Each nested call applies its own
        /// SetButtonState and overrides, and this frame then repeats them for the node finally
        /// reached.
        /// </summary>
        void LaunchNext()
        {
                if (_CurrentWidget == null)
                    return;
                if (_CurrentWidget != null && _CurrentWidget.Next == null)
                    return;

            _CurrentWidget = _CurrentWidget.Next;
            if (_CurrentWidget != null)
            {
                // Reaching either Step4 page while moving forward marks the field baseline run as
                // active. LaunchPrevious clears that flag when moving back.
                CheckBaseLineRun();
                if (_CurrentWidget.Value.LaunchWidgetDef.Name == "BaseLineReportWidget")
                {
                    tbExport.Visibility = System.Windows.Visibility.Visible;
                }
                LaunchWidget(_CurrentWidget.Value);
            }
            // The page-name overrides below run after the default rules, so they decide the final
            // button states for those pages.
            SetButtonState();

            try
            {
                if (_CurrentWidget.Value != null && _CurrentWidget.Value.LaunchWidgetDef != null)
                {
                    if (_CurrentWidget.Value.LaunchWidgetDef.Name == "Task1TSeriesSensorTypeCharacterizationScreen")
                    {
                        btnBack.IsEnabled = true;
                        btnNext.IsEnabled = false;
                        btnFinish.IsEnabled = true;
                    }
                    if (_CurrentWidget.Value.LaunchWidgetDef.Name == "EthernetPort1ScreenWidget")
                    {
                        // Example: on EthernetPort1ScreenWidget, an MVCoriolisMTypeElectronics
                        // device without the "IsChannelBLicensed" feature is offered Finish
                        // instead of Next from this page.
                        if (!Context.Device.IsFeatureEnabled("IsChannelBLicensed") && Context.Device.Identity.DeviceTypeCode == (int)DeviceType.MVCoriolisMTypeElectronics)
                        {
                            btnBack.IsEnabled = true;
                            btnNext.IsEnabled = false;
                            btnFinish.IsEnabled = true;
                        }
                    }
                }
                if (_CurrentWidget.Value != null && _CurrentWidget.Value.LaunchWidgetDef != null)
                {
                    // The save and restore status pages, and the upload/download page, leave only
                    // Back enabled. The page itself can turn the other buttons on later through
                    // the public setters, because it holds WizardContainer.
                    if (_CurrentWidget.Value.LaunchWidgetDef.Name == "SaveConfigurationStatusWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name == "SaveConfigurationStatusWidget_Hart" ||
                        _CurrentWidget.Value.LaunchWidgetDef.Name == "SaveDeviceConfigurationStatusWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name == "SaveDeviceConfigurationStatusWidget_Hart" ||
                        _CurrentWidget.Value.LaunchWidgetDef.Name == "RestoreConfigurationHartStatusWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name == "RestoreDeviceConfigurationHartStatusWidget" ||
                        _CurrentWidget.Value.LaunchWidgetDef.Name == "RestoreConfigurationStatusWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name == "RestoreDeviceConfigurationStatusWidget")
                    {
                        btnBack.IsEnabled = true;
                        btnNext.IsEnabled = false;
                        btnFinish.IsEnabled = false;
                    }

                    if (_CurrentWidget.Value.LaunchWidgetDef.Name == "UploadDownloadWidget")
                    {
                        btnBack.IsEnabled = true;
                        btnNext.IsEnabled = false;
                        btnFinish.IsEnabled = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Steps back one node. A page that was never built is passed over by calling this method
        /// again, and a built page whose IncludeIf no longer matches the device is also rechecked
        /// on the way. At the first page it stops without doing anything. Going back never builds a
        /// page.
        /// </summary>
        void LaunchPrevious()
        {
            if (_CurrentWidget == null)
                return;

            if (_CurrentWidget != null && _CurrentWidget.Previous == null)
                return;
            
            _CurrentWidget = _CurrentWidget.Previous;
            if (_CurrentWidget != null)
            {
                // Only built pages are checked against IncludeIf here. An unbuilt page falls
                // through to the else branch below, which keeps stepping back.
                if (_CurrentWidget.Value.Widget != null && !string.IsNullOrWhiteSpace(_CurrentWidget.Value.LaunchWidgetDef.IncludeIf))
                {
                    if (!Context.Device.IsFeatureSetMatch(_CurrentWidget.Value.LaunchWidgetDef.IncludeIf))
                    {
                        LaunchPrevious();
                    }
                }
                if(_CurrentWidget.Value.Widget !=null)
                    LaunchWidget(_CurrentWidget.Value);
                else
                    LaunchPrevious();
            }
            SetButtonState();

            try
            {
                if (_CurrentWidget.Value != null && _CurrentWidget.Value.LaunchWidgetDef != null)
                {
                    // After stepping back onto the 20 mA trim pages, or onto the two fault-action
                    // pages of an MVCoriolisMTypeElectronics device, Back is disabled, so the user
                    // cannot go further back from there.
                    if (_CurrentWidget.Value.LaunchWidgetDef.Name == "20mATrim1OutputWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name == "20mATrim2OutputWidget"
                        || (Context.Device.Identity.DeviceTypeCode == DeviceType.MVCoriolisMTypeElectronics
                        && (_CurrentWidget.Value.LaunchWidgetDef.Name == "CWFaultActionFO2" || _CurrentWidget.Value.LaunchWidgetDef.Name == "CWFaultActionDO"))
                        || _CurrentWidget.Value.LaunchWidgetDef.Name == "20mAScaledTrim1OutputWidget")
                    {
                        btnBack.IsEnabled = false;
                    }

                    if (_CurrentWidget.Value.LaunchWidgetDef.Name == "Task1TSeriesSensorTypeCharacterizationScreen")
                    {
                        btnBack.IsEnabled = true;
                        btnNext.IsEnabled = false;
                        btnFinish.IsEnabled = true;
                    }

                    if (_CurrentWidget.Value.LaunchWidgetDef.Name != "Step4FieldBaselineWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name != "Step4FieldReferencePointWidget")
                    {
                        Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }




        /// <summary>
        /// This method is responsible for creating the WIDGET based on the WidgetData Object.
        /// </summary>
        /// <param name="widgetData"></param>
        void LaunchWidget(WidgetData widgetData)
        {
            // A page that is already built is shown again as it is, keeping what the user entered.
            // It is still rechecked against IncludeIf first, so a page built earlier is skipped if
            // the device no longer matches.
            if (widgetData.Widget != null)
            {
                if (!string.IsNullOrWhiteSpace(widgetData.LaunchWidgetDef.IncludeIf))
                {
                    if (!Context.Device.IsFeatureSetMatch(widgetData.LaunchWidgetDef.IncludeIf))
                    {
                        // LaunchNext moves _CurrentWidget forward itself, and the return prevents
                        // the excluded page from being shown afterwards. This also applies when
                        // the call comes from LaunchPrevious or LaunchSelectedWidget, so the
                        // wizard can end up after the page that was asked for.
                        LaunchNext();
                        return;
                    }
                }
                WidgetPlaceHolder.Content = widgetData.Widget;


            }
            else
            {
                // On a first visit the page is looked up by its launch name in the device
                // configuration. A name without a definition is skipped forward through
                // LaunchNext.
                WidgetDefinition definition = Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetData.LaunchWidgetDef.Name);
                

                try
                {
                    if (definition != null)
                    {

                        if (!string.IsNullOrWhiteSpace(widgetData.LaunchWidgetDef.IncludeIf))
                        {
                            if (!Context.Device.IsFeatureSetMatch(widgetData.LaunchWidgetDef.IncludeIf))
                            {
                                LaunchNext();
                                return;
                            }
                        }

                        // Entering any of the three 20 mA trim pages first asks for confirmation.
                        // Cancel steps back through LaunchPrevious and nothing is built, so the
                        // prompt appears again on the next visit.
                        if (definition.Name == "20mATrim1OutputWidget" || definition.Name == "20mATrim2OutputWidget" || definition.Name == "20mATrim3OutputWidget")
                        {
                            MessageBoxResults result = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("PropertyGridMessageBox"), Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, System.Windows.MessageBoxImage.Warning);
                            if (result == MessageBoxResults.Cancel)
                            {
                                LaunchPrevious();
                                return;
                            }
                        }
                        // For MVMassFlowElectronics devices the definition's Label is replaced
                        // with a sensor-specific string before the widget is created, so the new
                        // page is built with that label.
                        if (Context.Device.Identity.DeviceTypeCode == DeviceType.MVMassFlowElectronics)
                        {
                            CommissionWizardWithSensorLabel(definition);

                        }
                        //// Create WIZARD Widget
                        widgetData.WidgetDef = definition;
                        // WidgetDef is stored just above, before creation. From here on a non-null
                        // Widget marks the page as built, so later visits take the first branch of
                        // this method. The wizard passes itself twice, both as the owner and as a
                        // further factory argument.
                        widgetData.Widget = DeviceControlFactory.CreateWidget(Container, EventAggregator, Context, this, definition, this) as IWidget;

                        // An IWizardWidget page gets a back-reference to the wizard, through which
                        // it can call the button setters and LaunchSelectedWidget.
                        if (widgetData.Widget is IWizardWidget)
                        {
                            IWizardWidget wizard = widgetData.Widget as IWizardWidget;
                            if (wizard != null)
                                wizard.WizardContainer = this;
                        }

                        // A page that asks to close itself is handled exactly like a Cancel click
                        // through OnCancel, including the "Partial" status bookkeeping. The
                        // handler is added once, because each page is built once.
                        widgetData.Widget.RequestCloseWidget += Widget_RequestCloseWidget;
                        WidgetPlaceHolder.Content = widgetData.Widget;

                    }
                    else
                    {
                        LaunchNext();
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while building is logged and then shown in a WinForms message
                    // box with its message text. No other page is launched in its place.
                    log.Error("Exception Captured", ex);
                    System.Windows.Forms.MessageBox.Show(string.Format("An unexpected error encountered.\r\nError Reason: {0}", ex.Message), Context.ResourceProvider.GetString("ProLinkIII"), System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                }
            }
        }

        /// <summary>
        /// Picks the sensor-1 or sensor-2 resource key for the page names listed. sensorIndex comes
        /// from the device identity's text parsed as an int; empty, missing or non-numeric text
        /// leaves it at 0. Any non-zero value, such as "1" or "2", selects the second key. Pages
        /// not listed keep their label.
        /// </summary>
        void CommissionWizardWithSensorLabel(WidgetDefinition widgetDefinition)
        {
            int sensorIndex = 0;
            if (!string.IsNullOrEmpty(Context.Device.Identity.sensorIndex))
            {
                Int32.TryParse(Context.Device.Identity.sensorIndex, out sensorIndex);
            }
            switch (widgetDefinition.Name)
            {
                case "ConfigureDeviceInfoScreen":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task1ConfigDieviceInfoS1");
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task1ConfigDieviceInfoS2");
                    break;
                case "ConfigSensorInfoScreen":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task2ConfigSensorInfoS1");
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task2ConfigSensorInfoS2");
                    break;
                case "Task1OtherSensorTypeCharacterizationScreenECP":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task3CharactarizeTransmitterS1");
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task3CharactarizeTransmitterS2");
                    break;
                case "ProcessMeasurementConfigScreen":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task4ConfigProcMeasurementS1");
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task4ConfigProcMeasurementS2");
                    break;
                case "CWFaultActionDigitalCommECP":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task5ConfigFaultActionsS1");
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("Task5ConfigFaultActionsS2");
                    break;
                case "GasPropertiesPropertyGridWidget":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_PropertiesSensor1"); 
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_PropertiesSensor2"); 
                    break;
                case "GasReferenceConditionsWidget":
                    if (sensorIndex == 0)
                       widgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_ReferenceConditionsSensor1"); 
                    else
                       widgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_ReferenceConditionsSensor2");
                    break;
                case "GasSummaryWidget":
                    if (sensorIndex == 0)
                       widgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_SummarySensor1");
                    else
                       widgetDefinition.Label = Context.ResourceProvider.GetString("GasConfigs_SummarySensor2");
                    break;
                case "SpecialUnitConfigurationPropertyGridScreen":
                    if (sensorIndex == 0)
                        widgetDefinition.Label = Context.ResourceProvider.GetString("SpecialUnitConfigurationSensor1");
                    else
                        widgetDefinition.Label = Context.ResourceProvider.GetString("SpecialUnitConfigurationSensor2");
                    break;

                default:
                    break;
            }

        }
        void Widget_RequestCloseWidget(object source, EventArgs ev)
        {
            OnCancel();
        }
        #endregion

        #region Wizard Button Processing
        /// <summary>
        /// Tells the current page that Next happened. Callers run this after LaunchNext, so the
        /// notice reaches the page just entered, not the one left. When the current page is not an
        /// IWizardWidget, the method moves to the following node, recurses, and then moves back, so
        /// the nearest IWizardWidget further down is notified and _CurrentWidget ends unchanged.
        /// </summary>
        protected void OnNext()
        {

            if (_CurrentWidget != null && _CurrentWidget.Value != null)
            {
                if (_CurrentWidget.Value.Widget is IWizardWidget)
                {
                    (_CurrentWidget.Value.Widget as IWizardWidget).OnNext();
                }
                else
                {
                    // you cannot set the state unless the widget is derived from IWizardWidget.
                    if (_CurrentWidget.Next != null)
                    {
                        // IF this is not the last one, move to the next widget.
                        _CurrentWidget = _CurrentWidget.Next;
                        // Example: pages A (current, plain), B (plain) and C (IWizardWidget). The
                        // call moves to B, recurses to C, calls C.OnNext, then steps back through
                        // B to A. If no later page is an IWizardWidget, nothing is notified.
                        OnNext();
                        if (_CurrentWidget != null)
                        {
                            // reset back to original.
                            _CurrentWidget = _CurrentWidget.Previous;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks the list and _CurrentWidget together, so the current node ends up on the page that
        /// matches. Pages are matched by their launch name, so a page not yet built is built here.
        /// </summary>
        public void LaunchSelectedWidget(string name)
        {
            // The walk starts from the head so that the node and the enumeration stay in step. If
            // no launch name matches, _CurrentWidget ends null after the loop.
            _CurrentWidget = _WidgetList.First;

            foreach (WidgetData wid in _WidgetList)
            {
                if (wid.LaunchWidgetDef.Name == name)
                {
                    this.LaunchWidget(wid);
                    SetButtonState();
                    return;
                }
                // Example: with pages A, B and C and name "C", the node passes A and B and points
                // at C when C matches.
                _CurrentWidget = _CurrentWidget.Next;
            }

        }

        /// <summary>
        /// Gate hooks for Skip, Next and Cancel: an IWizardWidget page decides, and any other page,
        /// or no page at all, always allows the action by returning true.
        /// </summary>
        protected bool OnSkipOperation()
        {
            bool state = true;
            if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget is IWizardWidget)
                state = (_CurrentWidget.Value.Widget as IWizardWidget).OnSkipOperation();
            return state;
        }

        protected bool OnNextOpearation()
        {
            bool state = true;
            if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget is IWizardWidget)
                state = (_CurrentWidget.Value.Widget as IWizardWidget).OnNextOperation();
            return state;
        }

        protected bool OnCancelOperation()
        {
            bool state = true;
            if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget is IWizardWidget)
                state = (_CurrentWidget.Value.Widget as IWizardWidget).OnCancelOperation();
            return state;
        }


        /// <summary>
        /// The page being left is notified before the move. OnNext, by contrast, reaches the page
        /// being entered.
        /// </summary>
        protected void OnBack()
        {
            if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget is IWizardWidget)
                (_CurrentWidget.Value.Widget as IWizardWidget).OnBack();
            LaunchPrevious();
            
        }

        /// <summary>
        /// An IWizardWidget page can refuse Finish by returning false, which ends the method.
        /// Otherwise several name checks run in order before the owning device widget is asked to
        /// close. The Close() call below does not return from this method, so the later checks
        /// still run after it.
        /// </summary>
        protected void OnFinish()
        {
            if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget is IWizardWidget)

                if (!(_CurrentWidget.Value.Widget as IWizardWidget).OnFinish())
                    return;

            if (_CurrentWidget != null && _CurrentWidget.Value.LaunchWidgetDef.Name == "BaseLineReportWidget" && !DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun)
            {
                Close();
            }

            // For devices with this vendor code, finishing on the listed loop-test or density
            // pages first restarts at the first page. The method then still reaches
            // OnRequestCloseDeviceWidget at the end.
            if (_CurrentWidget != null && Context.Device.Identity.VendorCode == VendorID.Talvalor)
            {
                if (_CurrentWidget.Value.LaunchWidgetDef.Name == "Task4PerformloopTestSelection" || _CurrentWidget.Value.LaunchWidgetDef.Name == "AnalogLoopTestWidget_CW"
                   || _CurrentWidget.Value.LaunchWidgetDef.Name == "PulseLoopTestWidget_CW" || _CurrentWidget.Value.LaunchWidgetDef.Name == "CalculateDensityRatioWidget"
                   || _CurrentWidget.Value.LaunchWidgetDef.Name == "EnterDensityRatioWidget")
                {
                    LaunchFirst();
                }
            }
            // Finish on the batch-total reset page behaves like Next: it moves on and notifies the
            // next page, and returns before the close request.
            if(_CurrentWidget != null && _CurrentWidget.Value.LaunchWidgetDef.Name == "Task6ResetBatchTotalScreen")
            {
                LaunchNext();
                OnNext();
                return;
            }
            OnRequestCloseDeviceWidget();
        }

        /// <summary>
        /// The current page's PrepareToClose decides first; false leaves the wizard open with
        /// nothing changed. Otherwise the page is told of the cancel and the close is requested. If
        /// no page has been built, cancel does nothing.
        /// </summary>
        protected void OnCancel()
        {
            try
            {
                if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget != null)
                {

                    if (_CurrentWidget.Value.Widget.PrepareToClose())
                    {

                        if (_CurrentWidget != null && _CurrentWidget.Value != null && _CurrentWidget.Value.Widget is IWizardWidget)
                            (_CurrentWidget.Value.Widget as IWizardWidget).OnCancel();

                        // A task is recorded as "Partial" only when the page is dirty and is not
                        // the first page, compared by launch name. Example: cancelling a dirty
                        // later page in "Task2ConfigureIOWizard" sets item
                        // "Task2ConfigureIOWizardStatus" and cws.Task2Status to "Partial".
                        if (_CurrentWidget != null && _CurrentWidget.Value != null && _WidgetList.Count > 0 &&
                            _WidgetList.First.Value.LaunchWidgetDef.Name != _CurrentWidget.Value.LaunchWidgetDef.Name &&
                            _CurrentWidget.Value.Widget != null && _CurrentWidget.Value.Widget.IsDirty)
                        {
                            ProLink.Core.Client.IDeviceWidget activeWidget = Context.GetWidget("CommissioningWizardTaskSelection");
                            if (activeWidget != null)
                            {
                                DataItem di = activeWidget.GetItem(Definition.Name + "Status");

                                if (di != null)
                                {
                                    di.SetUserValue("Partial");
                                }

                                CWSettings cws = Context.Device.Settings.GetCommissioningWizardSettings("TaskStatus");

                                // Each known wizard name maps to one task-status field. The two
                                // Task9 names fill different fields, and Task8 fills the legacy
                                // field. An unlisted name updates only the data item above.
                                switch (Definition.Name)
                                {
                                    case "Task1CharacterizationWizard":
                                        cws.Task1Status = "Partial";
                                        break;
                                    case "Task2ConfigureIOWizard":
                                        cws.Task2Status = "Partial";
                                        break;
                                    case "Task3ConfigureDigitalCommunicationWizard":
                                        cws.Task3Status = "Partial";
                                        break;
                                    case "Task4ConfigureFaultActionWizard":
                                        cws.Task4Status = "Partial";
                                        break;
                                    case "Task5PerformLoopTestWizard":
                                        cws.Task5Status = "Partial";
                                        break;
                                    case "Task6TrimmAOutputsWizard":
                                        cws.Task6Status = "Partial";
                                        break;
                                    case "Task7ZeroCalibrationWizard":
                                        cws.Task7Status = "Partial";
                                        break;
                                    case "Task8ConfigureTransmitterAndSensorWizard":
                                        cws.Task8Status_Legacy = "Partial";
                                        break;
                                    case "Task9ConfigureNetworkSettingsWizard":
                                        cws.Task9Status = "Partial";
                                        break;
                                    case "Task9ConfigureTransmitterAndSensorWizard":
                                        cws.Task9Status_Gen5 = "Partial";
                                        break;
                                    case "Task10ConfigureTransmitterAndSensorWizard":
                                        cws.Task10Status = "Partial";
                                        break;
                                    default:
                                        break;
                                }
                            }
                        }
                        OnRequestCloseDeviceWidget();
                    }
                }
            }
            catch (Exception ex)
            {

                // An exception is logged and not rethrown. If it happens before
                // OnRequestCloseDeviceWidget, the wizard stays open.
                log.Error("Exception Captured", ex);
            }

        }
        #endregion



        #region Events
        /// <summary>
        /// Every button handler ignores clicks while a file transfer is running. Next first asks
        /// the page for approval through OnNextOperation, then moves forward, then notifies the
        /// page it arrived at.
        /// </summary>
        private void btnNext_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                return;
            }
            if (OnNextOpearation())
            {
                LaunchNext();

                OnNext();
            }
        }

        /// <summary>
        /// Repeats LaunchNext's move but skips its page-name overrides and the export text. The
        /// page approves through OnSkipOperation, the node advances and is shown, the default
        /// states are applied, and the new page is notified with OnNext.
        /// </summary>
        private void btnSkip_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                return;
            }
            if (OnSkipOperation())
            {

                if (_CurrentWidget == null || (_CurrentWidget != null && _CurrentWidget.Next == null))
                    return;



                _CurrentWidget = _CurrentWidget.Next;
                if (_CurrentWidget != null)
                {
                    this.CheckBaseLineRun();
                    LaunchWidget(_CurrentWidget.Value);
                }
                SetButtonState();


                OnNext();
            }
        }

        /// <summary>
        /// After Back, Next is always enabled and Finish disabled, overriding what LaunchPrevious
        /// and SetButtonState chose, including the Task1TSeriesSensorTypeCharacterizationScreen
        /// override.
        /// </summary>
        private void btnBack_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                return;
            }
            OnBack();
            btnNext.IsEnabled = true;
            btnFinish.IsEnabled = false;
        }

        /// <summary>
        /// Finish is also ignored while the MV export flag is set.
        /// </summary>
        private void btnFinish_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                return;
            }
            if (Context.Device.MVFieldBaseLineRun.ISMVExported)
            {
                return;
            }
            OnFinish();
        }

        /// <summary>
        /// Cancel needs the page's OnCancelOperation approval first. PrepareToClose inside OnCancel
        /// is a second check.
        /// </summary>
        private void btnCancel_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (Context.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                return;
            }
            if (OnCancelOperation())
                OnCancel();
        }
        #endregion

        /// <summary>
        /// Raises the field baseline flag for the two Step4 pages; nothing here lowers it.
        /// </summary>
        void CheckBaseLineRun()
        {
            if (_CurrentWidget.Value.LaunchWidgetDef.Name == "Step4FieldBaselineWidget" || _CurrentWidget.Value.LaunchWidgetDef.Name == "Step4FieldReferencePointWidget")
            {
                Context.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = true;
            }
        }

        /// <summary>
        /// Returns the current page's definition name. With no current page, or a page that was
        /// never built, the exception is caught and logged and an empty string is returned.
        /// </summary>
        public string GetActiveWidegt()
        {
            try
            {
                return _CurrentWidget.Value.WidgetDef.Name;
            }
            catch (Exception ex)
            {
                log.Error("Failed to GetActiveWidegt() in WizardWidget", ex);
                return string.Empty;
            }
        }

        /// <summary>
        /// Closes every built page starting from the head and empties the list. RemoveFirst sits
        /// outside the try, so a page that fails to close is logged and removed, and the loop still
        /// ends.
        /// </summary>
        public override void Close()
        {
            if (_WidgetList != null)
            {
                while (_WidgetList.Count > 0)
                {
                    try
                    {
                        System.Collections.Generic.LinkedListNode<WidgetData> tempWidgetData = _WidgetList.First;
                        if (tempWidgetData != null && tempWidgetData.Value != null && tempWidgetData.Value.Widget != null)
                        {
                            tempWidgetData.Value.Widget.Close();
                        }
                        
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception Captured", ex);
                    }
                    _WidgetList.RemoveFirst();
                }
                // base.Close runs only while the list exists. After Dispose has set _WidgetList to
                // null, Close does nothing at all.
                base.Close();
            }
        }


    

        #region ILocalizable Members

        /// <summary>
        /// Left empty on purpose: captions follow the language through the LanguageChanged handler
        /// attached in Initialize.
        /// </summary>
        public override void OnCultureChanged(string culture)
        {
        }

        /// <summary>
        /// SetValue and GetValue pass keys straight through to DeviceWidget's object store.
        /// </summary>
        public void SetValue(string key, object value)
        {
            DeviceWidget.SetObject(key, value);
        }

        public object GetValue(string key)
        {
            return DeviceWidget.GetObject(key);
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Unhooks Loaded and the five button click handlers and detaches the current page from the
        /// placeholder. The list is cleared without closing the pages, because Close is what closes
        /// them.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                Loaded -= WizardWidget_Loaded;
                WidgetPlaceHolder.Content = null;
                if (btnNext != null)
                {
                    btnNext.Click -= btnNext_Click;
                }
                if (btnCancel != null)
                {
                    btnCancel.Click -= btnCancel_Click;
                }
                if (btnFinish != null)
                {
                    btnFinish.Click -= btnFinish_Click;
                }
                if (btnBack != null)
                {
                    btnBack.Click -= btnBack_Click;
                }
                if (btnSkip != null)
                {
                    btnSkip.Click -= btnSkip_Click;

                }
                if (_WidgetList != null)
                {
                    _WidgetList.Clear();
                    _WidgetList = null; 
                }
                _CurrentWidget = null; 
            }
            base.Dispose(isDisposable);
        }
        #endregion

        #region Call Backs
        /// <summary>
        /// These delegate types give Dispatcher.Invoke a typed target matching each setter's
        /// parameters. The two-argument SetButtonState uses an Action lambda instead.
        /// </summary>
        private delegate void SetBackButtonStateDelegate(bool isEnabled);
        private delegate void SetCloseButtonStateDelegate(bool isEnabled);
        private delegate void SetFinishButtonStateDelegate(bool isEnabled);
        private delegate void SetStartButtonStateDelegate(bool isEnabled, string controlName);
        private delegate void SetButtonStateDelegate(bool BackButtonState, bool NextButtonState, bool FinishButtonState);
        private delegate void SetButtonStateAllDelegate(bool BackButtonState, bool NextButtonState, bool FinishButtonState, bool SkipButtonState);
        private delegate void SetButtonVisibilityDelegate(bool BackButtonState, bool NextButtonState, bool SkipButtonState, bool FinishButtonState);
        #endregion
    }
}
