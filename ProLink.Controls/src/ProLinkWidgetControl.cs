/*
 * Base WPF user control that XAML widgets derive from so they behave like native widgets.
 * Initialize builds an IDeviceWidget from Context and Definition, and most members then forward to
 * it: activation, wizard navigation, saving and cancelling. When the control is loaded, it walks
 * its visual tree and initializes each bindable child, hiding any child whose IncludeIf condition
 * the device's feature set does not match. Before a widget closes, PrepareToClose runs an ordered
 * chain of checks that may prompt the user. Close then removes the widget from the context and
 * device only once, and Dispose releases everything the control holds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.MessageBox;
using ProLink.UI;
using NLog;
using System.ComponentModel;
using Unity;
using Microsoft.Practices.Composite.Events;

namespace ProLink.Controls
{
    /// <summary>
    /// Primitive Widget class.  Contains all the basic necessities to allow Widget XAML's to behave like 
    /// native Widgets
    /// </summary>
    public class ProLinkWidgetControl : UserControl, IWidget, IDisposable, IWizardWidget, IProLinkControl, IProLinkContainerControl, IProLinkControlEx, INotifyPropertyChanged
    #region Constructor

    {
        /// <summary>
        /// Creates an instance of ProLinkWidgetControl
        /// </summary>
        public ProLinkWidgetControl()
        {
            // The control list exists from construction on, so members can use it before
            // Initialize; Dispose disposes it and sets it to null.
            ControlList = new ProLinkControlCollection();
            // The Loaded and Unloaded handlers are attached here and detached again in Dispose.
            this.Loaded += new RoutedEventHandler(ProLinkWidgetControl_Loaded);
            this.Unloaded += new RoutedEventHandler(ProLinkWidgetControl_Unloaded);
            // Starts as an empty list rather than null; Dispose clears it and sets it to null.
            IncludeIfCollection = new List<string>();
        }

        /// <summary>
        /// Any exception thrown by a PropertyChanged subscriber is caught and logged, so raising a
        /// notification never fails the caller.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            try
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            catch (Exception e)
            {
                log.Error("exception captured in ProLinkWidgetControl:: OnPropertyChanged(): " + e.Message);
            }
        }

        #region events

        /// <summary>
        /// Raised only through OnPropertyChanged, which logs exceptions from handlers instead of
        /// passing them on.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #endregion

        #region Unloaded Operation

        /// <summary>
        /// Marks the device's search settings as closed for this widget. It needs Context and
        /// Context.Device to be set, because there is no null check or try block here, unlike the
        /// Loaded handler.
        /// </summary>
        void ProLinkWidgetControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Context.Device.SearchSettings.IsWidgetClosed = true;
        }

        /// <summary>
        /// Set only as the last step of a completed Close, so later calls to Close return at once.
        /// </summary>
        bool _Closed;

        /// <summary>
        /// Reads the dirty state from DeviceWidget, so it requires Initialize to have produced a
        /// non-null DeviceWidget.
        /// </summary>
        public bool IsDirty
        {
            get { return DeviceWidget.IsDirty; }
        }

        /// <summary>
        /// Yields descendants depth-first in pre-order through recursive iterators, and yields
        /// nothing for a null root. For a Grid holding a TextBox and a StackPanel with a Button,
        /// asking for DependencyObject yields TextBox, StackPanel, Button. The tree is walked
        /// lazily as the caller enumerates.
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T)child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Initializes only the descendants that are at once a UIElement, an IProLinkControl and an
        /// IBindControl, and that report ControlInitializeRequired.
        /// </summary>
        void ProLinkWidgetControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (DependencyObject element in FindVisualChildren<DependencyObject>(this))
            {
                if (element is UIElement && element is IProLinkControl && element is IBindControl)
                {
                    IBindControl bindControl = element as IBindControl;
                    
                    if (bindControl.ControlInitializeRequired)
                    {
                        // ControlInitialize runs before the IncludeIf test, so a control that is
                        // then hidden has still had this call made.
                        bindControl.ControlInitialize();
                        IProLinkControl control = (IProLinkControl)element as IProLinkControl;
                        if (control.Definition != null)
                        {
                            // An empty or null IncludeIf means no condition: the control always
                            // goes on to factory initialization.
                            if (!String.IsNullOrEmpty(control.Definition.IncludeIf))
                            {
                                // If the device's feature set does not match the condition, the
                                // control is marked not Visible and factory initialization is
                                // skipped for it.
                                if (!DeviceWidget.Context.Device.IsFeatureSetMatch(control.Definition.IncludeIf))
                                {
                                    control.Visible = false;
                                    continue;
                                }
                            }
                            // Hands the element to DeviceControlFactory together with this
                            // widget's DeviceWidget, this control and the element's definition.
                            DeviceControlFactory.InitializeControl(element as UIElement, DeviceWidget, this, control.Definition, this);
                        }
                    }
                }
            }
            // Setting the loaded flag is wrapped, so a missing Context or Device is logged instead
            // of ending the Loaded handler with an exception.
            try
            {
                Context.Device.SearchSettings.IsWidgetLoaded = true;
            }

            catch (Exception ex)
            {
                log.Error("Exception occured in ProLinkWidgetControl:: ProLinkWidgetControl_Loaded(): " + ex.Message);
            }
        }

        #endregion

        #region IWizardWidget Members

        /// <summary>
        /// Gets/Sets the wizard container (if any) that this IProLinkWidget is contained in
        /// </summary>
        public IWizardContainer WizardContainer
        {
            get;
            set;
        }

        /// <summary>
        /// Creates an IDeviceWidget for this IWidget
        /// </summary>
        protected virtual IDeviceWidget CreateDeviceWidget()
        {
            // Without a Context no device widget is made, and Initialize then leaves DeviceWidget
            // null. Derived widgets can override this to supply their own device widget.
            if (Context != null)
            {
                return new DeviceWidget(Context);
            }
            return null;
        }

        /// <summary>
        /// Determines if the 'Close Widget' option should be enabled
        /// </summary>
        public virtual bool EnableCloseWidget { get; set; }

        /// <summary>
        /// Override this method to provide the header used by this IWidget
        /// </summary>
        /// <returns>Returns a String or an object that implements ToString method</returns>
        public virtual object GetWidgetHeader()
        {
            // The default header is an empty string.
            return string.Empty;
        }

        /// <summary>
        /// Initializes this IWidget
        /// </summary>
        public virtual void Initialize()
        {
            // Context and Definition must be set before this call. The cast with as gives null
            // when Definition is a ControlDefinition that is not a WidgetDefinition.
            DeviceWidget = CreateDeviceWidget();
            if (DeviceWidget != null)
            {
                DeviceWidget.Definition = Definition as WidgetDefinition;
                DeviceWidget.Device = Context.Device;
                // After this, DeviceWidget.Widget refers to this control, and PrepareToClose
                // relies on that when it matches widgets by their ToString text.
                DeviceWidget.Widget = this;
            }
        }

        /// <summary>
        /// Override this method to implement specific activations, such as updating this IProWidget's contents, or 
        /// subscribing to data
        /// </summary>
        public virtual void ActivateWidget()
        {
            // Subscribes only when both a device widget and its subscription exist; otherwise it
            // does nothing.
            if (DeviceWidget != null)
            {
                if (DeviceWidget.WidgetSubscription != null)
                {
                    DeviceWidget.WidgetSubscription.Subscribe();
                }
            }
        }

        public virtual bool IsWidgetSubscriptionActive
        {
            // True only when the device widget, its subscription and the subscription's active
            // state all hold.
            get { return (DeviceWidget != null && DeviceWidget.WidgetSubscription != null && DeviceWidget.WidgetSubscription.IsActive); }
        }

        /// <summary>
        /// Gets/Sets the IncludeIf conditions of this widget
        /// </summary>
        public List<string> IncludeIfCollection
        {
            get;
            set;
        }

        /// <summary>
        /// Override this method to implement specific deactivations, such as consume resources during periods when this IWidget
        /// should not be updating its contents, or unsubscribing to data
        /// </summary>
        public virtual void DeactivateWidget()
        {
            // The mirror of ActivateWidget: unsubscribes only when both a device widget and a
            // subscription exist.
            if (DeviceWidget != null)
            {
                if (DeviceWidget.WidgetSubscription != null)
                {
                    DeviceWidget.WidgetSubscription.Unsubscribe();
                }
            }
        }

        /// <summary>
        /// Contains code needed to save hot item(s) associated with this widget
        /// </summary>
        public virtual bool Save()
        {
            // The result of writing hot items is judged by StatusCode.IsError, and any error
            // status turns into false.
            if (StatusCode.IsError(DeviceWidget.WriteHotItems()))
            {
                return false;
            }
            return true;
        }

        public void CancelChanges()
        {
            // Forwards to DeviceWidget, so Initialize must have produced one.
            DeviceWidget.CancelChanges();
        }

        /// <summary>
        /// Contains validation logic to determine if this Widget is able to be closed
        /// </summary>
        /// <returns>Returns true if it is ok to close, otherwise false</returns>
        public virtual bool PrepareToClose()
        {
            // The close checks run in a fixed order: file transfer, long-running operation,
            // reference-point widgets on device type 0x4E, baseline run, then unsaved changes. The
            // first check that decides returns. A file transfer in progress refuses the close
            // without any message.
            if (DeviceWidget.Device.IsFileTransferOperation.FileTransferOperationStatus)
            {
                return false;
            }

            // A long-running operation shows a warning and refuses the close.
            if (DeviceWidget.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus)
            {
                ProlinkMessageBox.Show(Context.ResourceProvider.GetString("LongRunningProcessWarningMsg"), Context.ResourceProvider.GetString("ProLinkIII"),
                                       ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Warning);
                return false;
            }

            //close action on frp widget
            if (Context.Device.Identity.DeviceTypeCode == 0x4E)
            {
                // ToString returns Definition.Name, so this compares the widget's definition name
                // with the three reference-point widget names.
                if (DeviceWidget.Widget.ToString() == "MVFieldReferencePointWizard" || DeviceWidget.Widget.ToString() == "BeforeYouStartReferencePointWidget" || DeviceWidget.Widget.ToString() == "Step4FieldReferencePointWidget")
                {
                    return FRPCloseOperartion();
                }
            }

            // While a baseline run is active, device name "4200" always prompts with
            // ReferencePoint_Close_Msg. On Yes it clears the run flag and closes, skipping the
            // unsaved-changes check.
            if (DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun)
            {
                if (DeviceWidget.Device.DeviceName == "4200")
                {
                    MessageBoxResults answer = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("ReferencePoint_Close_Msg"), Context.ResourceProvider.GetString("ProLinkIII"),
                                                                         ProLink.MessageBox.MessageBoxButtons.YesNo);

                    // Both No and Cancel keep the widget open.
                    if ((answer == MessageBoxResults.No) || (answer == MessageBoxResults.Cancel))
                    {
                        return false;
                    }
                    else
                    {
                        DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                        return true;
                    }
                }
                // On other devices the three reference-point widgets are exempt from the baseline
                // prompt, so they fall through to the unsaved-changes check.
                if (DeviceWidget.Widget.ToString() != "Step4FieldReferencePointWidget" &&
                    DeviceWidget.Widget.ToString() != "MVFieldReferencePointWizard" && 
                    DeviceWidget.Widget.ToString() != "BeforeYouStartReferencePointWidget") 
                {
                     MessageBoxResults answer = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("Baseline_Close_Msg"), Context.ResourceProvider.GetString("ProLinkIII"), 
                                                                         ProLink.MessageBox.MessageBoxButtons.YesNo);

                    if ((answer == MessageBoxResults.No) || (answer == MessageBoxResults.Cancel))
                    {
                        return false;
                    }

                    else
                    {
                        DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                        return true;
                    }
                }
            }

            // Only a dirty device widget gets special handling; a clean one goes straight to the
            // final return of true.
            if (DeviceWidget.IsDirty)
            {
                // The piecewise linearization widget gives no prompt: it cancels, and the close
                // proceeds only if the device's PWLWidgetClose flag reports success.
                if (Definition.Name == "PieceWiseLinearizationPropertyGridWidget")
                {
                    DeviceWidget.OnCancel();
                    return DeviceWidget.Device.PWLWidgetClose.ISSuccessfull;
                }
                
                else if (Definition.Name == "BatchingWizardTaskSelection")
                {
                    // The batching task selection widget closes its device widget without a prompt
                    // and then reaches the return of true after the branch.
                    DeviceWidget.Close();
                }
                else
                {
                    // A three-way prompt. Save writes first, Cancel keeps the widget open, and
                    // Don't Save falls through to return true without writing.
                    MessageBoxResults answer = ProlinkMessageBox.Show(Context.ResourceProvider.GetString("SaveChangesWarning"),
                                                                Context.ResourceProvider.GetString("ProLinkIII"),
                                                                ProLink.MessageBox.MessageBoxButtons.SaveDontSaveCancel,
                                                                MessageBoxImage.Warning);
                    if (answer == MessageBoxResults.Save)
                    {
                        // For this screen, the checked hot items decide the boolean item before
                        // saving: an item named "Yes" sets it to true and one named "No" sets it
                        // to false. If both are present, the later one in the collection wins;
                        // with only "Yes" checked, the value becomes true.
                        if (Definition.Name == "Task6ResetBatchTotalScreen")
                        {
                            ItemValueCollection checkedItem = this.DeviceWidget.GetHotItems();
                            if (checkedItem != null)
                            {
                                DataItem item = this.DeviceWidget.GetItem("EnableDiscreteBatchResetOnStart");
                                foreach (ItemIdentifier id in checkedItem)
                                {
                                    if (id.Name == "No")
                                    {
                                        item.Value = false;
                                    }
                                    if (id.Name == "Yes")
                                    {
                                        item.Value = true;
                                    }
                                }

                            }


                        }

                        // If the write fails, the user chooses whether to close anyway: Yes closes
                        // and No keeps the widget open.
                        if (!Save())
                        {
                            // The failure message is formatted with the localized label of this
                            // widget's definition.
                            String msg = String.Format(Context.ResourceProvider.GetString("TransmitterWriteFailedOnClose"),
                                                    Context.ResourceProvider.GetString(this.Definition.Label));
                            
                            if (ProlinkMessageBox.Show(msg, Context.ResourceProvider.GetString("ProLinkIII"),
                                ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Hand) == MessageBoxResults.Yes)
                            {
                                return true;
                            }
                            return false;
                        }
                        return true;
                    }
                    else if (answer == MessageBoxResults.Cancel)
                    {
                        return false;
                    }
                }

                // Reached after Don't Save or the batching close; both allow the widget to close.
                return true;
            }

            return true;
        }

        /// <summary>
        /// Check with user if he really want to exit or not from FRP 
        /// and do the necessary close actions based on the user selection.
        /// </summary>
        public bool FRPCloseOperartion()
        {
            // Decides whether a reference-point widget may close, based on the device's
            // MVFieldReferencePoint flags. Each branch that confirms the exit shows its messages
            // and resets the run flags.
            bool closeWidget = false;
            // The confirming branches below set IsPoppedUp before returning true. The next call
            // through here therefore clears the flag and closes without asking again.
            if (DeviceWidget.Device.MVFieldReferencePoint.IsPoppedUp)
            {
                DeviceWidget.Device.MVFieldReferencePoint.IsPoppedUp = false;
                closeWidget = true;
                return closeWidget;
            }
            string exitDialogMsg = Context.ResourceProvider.GetString("ExitWarningMessage");

            // No reference point is running, so the follow-up warning depends on which
            // reference-point widgets the context currently holds.
            if (!DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {

                string firstExitWarnningMsg = string.Empty;

                IDeviceWidget rfp = Context.GetWidget("BeforeYouStartReferencePointWidget");

                IDeviceWidget rfpSecond = Context.GetWidget("Step4FieldReferencePointWidget");

                if (rfp != null)
                {
                    firstExitWarnningMsg = (DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess")) ? Context.ResourceProvider.GetString("ResetFirstExitWarnMessage") : Context.ResourceProvider.GetString("FirstExitWarnMessage");
                }

                // This runs after the first-widget check, so it replaces that message when both
                // widgets are open, unless IsNextClickedFRP is set. If neither widget is found,
                // the follow-up message stays empty but is still shown after Yes.
                if (rfpSecond != null && !DeviceWidget.Device.MVFieldReferencePoint.IsNextClickedFRP)
                {
                    firstExitWarnningMsg = (DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess")) ? Context.ResourceProvider.GetString("FirstExitWarnMessage") : Context.ResourceProvider.GetString("SecondExitWarnMessage");
                }

                MessageBoxResults exitDialogAnswer = ProlinkMessageBox.Show(exitDialogMsg, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

                if (exitDialogAnswer == MessageBoxResults.No || exitDialogAnswer == MessageBoxResults.Cancel)
                {
                    closeWidget = false;
                }

                else
                {
                    // On Yes, the popped-up flag is set first so the next close attempt skips the
                    // prompts, and the next-clicked and baseline flags are reset.
                    DeviceWidget.Device.MVFieldReferencePoint.IsPoppedUp = true;
                    ProlinkMessageBox.Show(firstExitWarnningMsg, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Warning);
                    DeviceWidget.Device.MVFieldReferencePoint.IsNextClickedFRP = false;
                    DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                    closeWidget = true;
                }
            }

            else if (DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                string exitStatus = string.Empty;
                // Maps the recorded result to a message. "Fail" and "DeviceAbort" share one
                // message, and any other value leaves exitStatus empty.
                switch (DeviceWidget.Device.MVFieldReferencePoint.FRPResult)
                {
                    case "Pass":
                        exitStatus = (DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess) ? DeviceWidget.Device.ResourceProvider.GetString("ResetFRPSuccessMessage") : DeviceWidget.Device.ResourceProvider.GetString("FRPSuccessMessage");
                        break;
                    case "ManualAbort":
                        exitStatus = DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess ? DeviceWidget.Device.ResourceProvider.GetString("FRPAbortedMessage") : DeviceWidget.Device.ResourceProvider.GetString("FirstAbortedMessage");
                        break;
                    case "Fail":
                        exitStatus = DeviceWidget.Device.ResourceProvider.GetString("FRPFailedMessage");
                        break;
                    case "DeviceAbort":
                        exitStatus = DeviceWidget.Device.ResourceProvider.GetString("FRPFailedMessage");
                        break;
                }

                // An empty result means the run has not finished, so the user must confirm before
                // it is aborted.
                if (DeviceWidget.Device.MVFieldReferencePoint.FRPResult == String.Empty)
                {
                    MessageBoxResults exitDialogAnswer = ProlinkMessageBox.Show(exitDialogMsg, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning);

                    if (exitDialogAnswer == MessageBoxResults.No || exitDialogAnswer == MessageBoxResults.Cancel)
                    {
                        closeWidget = false;
                    }
                    else
                    {
                        // On Yes, the result is recorded as ManualAbort and the abort message is
                        // shown. AbortMeterVerificationOperation is then executed, and the run,
                        // baseline and success flags are cleared.
                        DeviceWidget.Device.MVFieldReferencePoint.FRPResult = "ManualAbort";
                        exitStatus = DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess ? DeviceWidget.Device.ResourceProvider.GetString("FRPAbortedMessage") : DeviceWidget.Device.ResourceProvider.GetString("FirstAbortedMessage");
                        DeviceWidget.Device.MVFieldReferencePoint.IsPoppedUp = true;
                        ProlinkMessageBox.Show(exitStatus, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Warning);
                        DeviceWidget.ExecuteOperation("AbortMeterVerificationOperation");
                        DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = false;
                        DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                        (DeviceWidget).Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = false;
                        closeWidget = true;
                    }
                }
                else
                {
                    DeviceWidget.Device.MVFieldReferencePoint.IsPoppedUp = true;
                    // A finished run is never prompted: its status message is shown, its flags are
                    // cleared and the widget closes.
                    ProlinkMessageBox.Show(exitStatus, Context.ResourceProvider.GetString("SMVFieldReferencePoint"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Warning);
                    DeviceWidget.Device.MVFieldReferencePoint.IsMVFieldReferencePoint = false;
                    DeviceWidget.Device.MVFieldBaseLineRun.ISMVFieldBaseLineRun = false;
                    (DeviceWidget).Device.MVFieldReferencePoint.IsMVFieldReferencePointSuccess = false;
                    closeWidget = true;
                }
            }
            // Stays false only when the user declined one of the exit prompts.
            return closeWidget;
        }

        #endregion

        #region IProLinkWidget Members

        /// <summary>
        /// Gets/Sets the Unity Container that this IWidget is using
        /// </summary>
        public IUnityContainer Container { get; set; }

        /// <summary>
        /// Provides access to an IEventAggregator mechanism for IWidgets to publish and subscribe to events
        /// </summary>
        public IEventAggregator EventAggregator { get; set; }

        /// <summary>
        /// Contains a collection of Controls that are considered by the IWidget to be part of its construction
        /// </summary>
        public ProLinkControlCollection ControlList
        {
            // Created in the constructor and disposed and set to null in Dispose.
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the defintion of this IProLink Control
        /// </summary>
        public ControlDefinition Definition
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the Device Widget associaity that this Widget is a part of
        /// </summary>
        public IDeviceWidget DeviceWidget
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the Context (and other services) for this IProLinkControl
        /// </summary>
        public IDeviceContext Context
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets the usability status of this control
        /// </summary>
        public Boolean Enabled
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/sets the visibility status of this control
        /// </summary>
        public Boolean Visible
        {
            get;
            set;
        }

        /// <summary>
        /// Gets/Sets whether the control need to hide the frame work elements or not on loading.
        /// </summary>
        public bool HideorShowVisibility
        {
            get;
            set;
        }

        /// <summary>
        /// Adds a control, as defined by controlDefinition into this container's child control list
        /// </summary>
        public void AddControl(ControlDefinition controlDefinition)
        {
        }

        /// <summary>
        /// Removes a control by name from this container's child control list
        /// </summary>
        public void RemoveControl(string name)
        {
        }

        /// <summary>
        /// Insert a control, as definedy by controlDefinition into specified index of this container's control list
        /// </summary>
        public void InsertControl(ControlDefinition controlDefinition, int Elementindex)
        {
        }

        /// <summary>
        /// Raised when an IWidget may request that the user interface containing 
        /// this IDeviceWidget close it (via OnWidgetClosed()
        /// </summary>
        public event RequestCloseWidgetDelegate RequestCloseWidget;

        /// <summary>
        /// Raised when the IWidget has been closed
        /// </summary>
        public event WidgetClosedDelegate WidgetClosed;

        /// <summary>
        /// Signals the container application that this IWidget has closed
        /// </summary>
        public void OnWidgetClosed()
        {
            // Raised by Close after the widget has been removed from the context and the device.
            if (WidgetClosed != null)
            {
                WidgetClosed(this, new EventArgs());
            }
        }

        /// <summary>
        /// Signals the containing application that it may close this IWidget
        /// </summary>
        public void OnRequestCloseDeviceWidget()
        {
            // Close does not raise this event; only a call to this method does.
            if (RequestCloseWidget != null)
            {
                RequestCloseWidget(this, new EventArgs());
            }
        }

        /// <summary>
        /// Closes this IWidget
        /// </summary>
        public virtual void Close()
        {
            // Repeated calls return at once after a completed Close. A call without a Context
            // returns without setting _Closed, so Close can still run later once a Context is set.
            if (_Closed)
            {
                return;
            }

            if (Context == null)
            {
                return;
            }

            // The UI widget is removed from the context before the device widget is removed and
            // closed.
            Context.RemoveUIWidget(this);

            Context.RemoveWidget(DeviceWidget);

            if (DeviceWidget != null)
            {
                DeviceWidget.Close();
            }

            if (Context != null)
            {
                // Runs after DeviceWidget.Close and passes DeviceWidget to the device even when it
                // is null.
                Context.Device.RemoveControl(DeviceWidget);
            }

            OnWidgetClosed();

            _Closed = true;
        }

        /// <summary>
        /// A handler method used to notify this IProLinkControl that the ProLink culture has changed
        /// </summary>
        public virtual void OnCultureChanged(string culture)
        {
        }

        #endregion

        #region IProLinkContainerControl Members

        /// <summary>
        /// Event names passed to DeviceWidget.ExecuteEvent by the navigation methods. Note that
        /// OnCancelOperation uses CloseEvent, while OnCancel uses CancelEvent.
        /// </summary>
        private static readonly String NextEvent = "OnNext";
        private static readonly String SkipEvent = "OnSkip";
        private static readonly String BackEvent = "OnBack";
        private static readonly String FinishEvent = "OnFinish";
        private static readonly String CancelEvent = "OnCancel";
        private static readonly String CloseEvent = "OnClose";

        /// <summary>
        /// Invoked when the 'Skip' navigation is performed
        /// </summary>
        public virtual void OnSkip()
        {
            // Skip always refreshes synchronously afterwards.
            DeviceWidget.OnSkip();
            DeviceWidget.RefreshSync();
        }

        /// <summary>
        /// Invoked when the 'Next' navigation is performed
        /// </summary>
        public virtual void OnNext()
        {
            DeviceWidget.OnNext();
            // Next refreshes synchronously only when the widget definition has IsRefreshAsync set.
            if (DeviceWidget.Definition.IsRefreshAsync)
            {
                DeviceWidget.RefreshSync();
            }
        }

        /// <summary>
        /// Invoked when skip Operation has to be solicited
        /// </summary>
        public virtual Boolean OnSkipOperation()
        {
            // Returns the result of ExecuteEvent so the caller can decide whether the skip may
            // proceed.
            return DeviceWidget.ExecuteEvent(SkipEvent);
        }

        /// <summary>
        /// Invoked when next Operation has to be solicited
        /// </summary>
        public virtual Boolean OnNextOperation()
        {
            return DeviceWidget.ExecuteEvent(NextEvent);
        }

        /// <summary>
        /// Invoked when the 'Back' navigation is performed
        /// </summary>
        public virtual void OnBack()
        {
            DeviceWidget.OnBack();
            // The result of the back event is ignored.
            DeviceWidget.ExecuteEvent(BackEvent);
        }

        /// <summary>
        /// Invoked when Cancel Operation has to be solicited
        /// </summary>
        public virtual Boolean OnCancelOperation()
        {
            // The cancel operation executes the "OnClose" event name, not "OnCancel".
            return DeviceWidget.ExecuteEvent(CloseEvent);
        }

        /// <summary>
        /// Invoked when 'Finish' navigation is performed
        /// </summary>
        public virtual Boolean OnFinish()
        {
            DeviceWidget.OnFinish();
            // Unlike OnBack and OnCancel, Finish returns the result of its event.
            return DeviceWidget.ExecuteEvent(FinishEvent);
        }

        /// <summary>
        /// Invoked when the 'Cancel' operation is performed
        /// </summary>
        public virtual void OnCancel()
        {
            DeviceWidget.OnCancel();
            // Runs the device widget's cancel handling first and then the "OnCancel" event; the
            // event result is ignored.
            DeviceWidget.ExecuteEvent(CancelEvent);
        }

        #region IProLinkControl Members

        public override string ToString()
        {
            // Returns Definition.Name, or an empty string when there is no definition or no name;
            // PrepareToClose matches widgets by this text.
            String sText = "";
            if (Definition != null)
            {
                if (Definition.Name != null)
                {
                    sText += Definition.Name;
                }
            }
            return sText;
        }

        /// <summary>
        /// Method to check whether it is safe to close the widget
        /// </summary>
        /// <returns>true if it is safe to close, false otherwise</returns>
        public virtual bool IsItSafeToClose(ref string status)
        {
            // Always returns true. A file transfer in progress is reported only through status.
            // When both file controls are present, the service files operation takes precedence
            // over the historical one. Otherwise status is left as passed in.
            FileTransferOperation operation = null;
            if (DeviceWidget != null)
            {
                HistoricalFilesControl historicalfiles = DeviceWidget.GetControl("SaveHistoricalFiles") as HistoricalFilesControl;
                if (historicalfiles != null)
                {
                    operation = historicalfiles._TransferOperation;
                }
                ServiceFilesControl servicefiles = DeviceWidget.GetControl("SaveServiceFiles") as ServiceFilesControl;
                if (servicefiles != null)
                {
                    operation = servicefiles.TransferOperation;
                }

                if (operation != null && operation.IsFileTransferOperationinProgress)
                {
                    // The status text is the device's display name, a comma, then the localized
                    // FileTransferProgressMsg.
                    status = GetDeviceDisplyNameAsLikeTabControl() + " , " + Context.ResourceProvider.GetString("FileTransferProgressMsg");
                }
            }

            return true;
        }

        protected string GetDeviceDisplyNameAsLikeTabControl()
        {
            // Builds "Tag[IP:PORT] - Name" when the identity holds both IPADDRESS and PORT keys,
            // and otherwise "Tag[Address] - Name". Name is the localized device name, for example
            // "T1[Address] - Name" for a device without IP keys.
            string deviceName = Context.Device.Identity.DeviceTag;
            if (Context.Device.Identity.ContainsKey("IPADDRESS") && Context.Device.Identity.ContainsKey("PORT"))
            {
                deviceName = deviceName + "[" + Context.Device.Identity["IPADDRESS"].ToString() + ":" + Context.Device.Identity["PORT"].ToString() + "]" + " - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            else
            {
                deviceName = deviceName + "[" + Context.Device.Identity.Address.ToString() + "]" + " - " + Context.ResourceProvider.GetString(Context.Device.DeviceName);
            }
            return deviceName;
        }

        /// <summary>
        /// Hides all the widgets when spot meter commnad button is pressed.
        /// </summary>
        public virtual void HideWidget() { }

        /// <summary>
        /// Shows all the widgets when spot meter command button is pressed
        /// </summary>
        public virtual void ShowWidget() { }
        #endregion

        #endregion

        #region Dispose Method 

        /// <summary>
        /// Guards Dispose so its cleanup runs only once; it is set only on the explicit dispose
        /// path.
        /// </summary>
        private bool disposed = false;
        /// <summary>
        /// Logger shared by OnPropertyChanged and the Loaded handler.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public void Dispose()
        {
            Dispose(true);
            // Suppressing finalization after an explicit dispose keeps the finalizer from calling
            // Dispose(false) later.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the true branch does work and sets disposed, so a call from the finalizer leaves
        /// everything untouched.
        /// </summary>
        protected virtual void Dispose(bool isDisposable)
        {
            if (!this.disposed)
            {
                if (isDisposable)
                {
                    // Removing with a new delegate instance works because delegates are equal when
                    // their target and method match.
                    this.Loaded -= new RoutedEventHandler(ProLinkWidgetControl_Loaded);
                    this.Unloaded -= new RoutedEventHandler(ProLinkWidgetControl_Unloaded);

                    if (DeviceWidget != null)
                    {
                        // DeviceWidget, ControlList and Definition are disposed here, so none of
                        // them may be reused by another owner after this control is disposed.
                        DeviceWidget.Dispose();
                        DeviceWidget = null;
                    }

                    if (ControlList != null)
                    {
                        ControlList.Dispose();
                        ControlList = null;
                    }

                    if (Definition != null)
                    {
                        Definition.Dispose();
                        Definition = null;
                    }

                    if (IncludeIfCollection != null)
                    {
                        IncludeIfCollection.Clear();
                        IncludeIfCollection = null;
                    }

                    Context = null;
                    Container = null;
                    EventAggregator = null;
                    disposed = true;
                }
            }
        }

        /// <summary>
        /// Calls Dispose(false), which in this class performs no cleanup.
        /// </summary>
        ~ProLinkWidgetControl()
        {
            Dispose(false);
        }

        #endregion
    }
} 
