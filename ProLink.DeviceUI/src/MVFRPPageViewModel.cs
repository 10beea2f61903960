/*
 * Drives a meter-verification page from live device data. InitializeViewModel subscribes to the
 * items of the device's "MVProgressVars" group. Each subscription event first refreshes item
 * values, then, when the device is in field-reference-point mode, runs HandleMVProgress. That
 * decodes progress, algorithm state and abort code/state, in that order, into the public flags,
 * abortStatus and verificationState. ReportVerificationStatus then reads those flags to show
 * completion, failure or abort on the IMVStartPage view and resets them. Property setters raise
 * PropertyChanged synchronously through the current SynchronizationContext or the UI context.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Client;
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Events;
using Microsoft.Practices.Composite.Presentation.Events;
using Unity;
using System.Windows.Threading;
using NLog;
using System.Threading;
using System.Linq;
using ItemCollection = ProLink.Core.ItemCollection;
namespace ProLink.DeviceUI
{
    public class MVFRPPageViewModel : DeviceWidget, INotifyPropertyChanged
    {
        /// <summary>
        /// Receives every progress, state and result call; set once in the constructor.
        /// </summary>
        private readonly IMVStartPage View;

        #region Variables & Properties

        public IUnityContainer Container;
        /// <summary>
        /// Set when a progress value of 1 to 100 arrives; cleared by ReportVerificationStatus after
        /// it handles a completion or an abort.
        /// </summary>
        public bool isTestStarted = false;
        /// <summary>
        /// True while the device reports a nonzero AlgorithmState or a valid progress value; false
        /// when AlgorithmState is 0.
        /// </summary>
        public bool isMVInProgress = false;
        /// <summary>
        /// Set when AbortCode is nonzero and cleared once ReportVerificationStatus has handled the
        /// abort.
        /// </summary>
        public bool isAborted = false;
        public bool isMVAborted = false;
        public bool isManualAborted = false;
        /// <summary>
        /// Set only for AbortState 15 or 16 with AbortCode 0; it makes ReportVerificationStatus
        /// show the result once the algorithm is idle.
        /// </summary>
        public bool isMVDone = false;
        /// <summary>
        /// True only when both stiffness items parse to 0, meaning neither pickoff is out of
        /// limits.
        /// </summary>
        public bool verificationState = false;
        /// <summary>
        /// FALSE is used both for a passed verification and for a device-reported abort, and TRUE
        /// for AbortState 0.
        /// </summary>
        private AbortStatus abortStatus;
        private string _MVActiveStatus;
        private UserControl _StartPage;
        private bool _EnableDisableStartAbortButton = true;
        private float _AsfoundLPO;
        private float _AsfoundRPO;
        private float _AsLeftLPO;
        private float _AsLeftRPO;
        private string _FRPProgressText = string.Empty;
        /// <summary>
        /// Set whenever AlgorithmState is nonzero, and consumed by HandleMVProgress to skip one
        /// report while the device settles.
        /// </summary>
        private bool WaitforDeviceUpdate = false;

        /// <summary>
        /// Wraps the isMVInProgress field and raises no change notification.
        /// </summary>
        public bool IsMVInProgress
        {
            get
            {
                return isMVInProgress;
            }
            set
            {
                isMVInProgress = value;
            }
        }

        public bool IsMVFieldReferencePoint
        {
            get;
            set;
        }

        public bool IsMVCompleted
        {
            get;
            set;
        }


        public string MVActiveStatus
        {
            get
            {
                return _MVActiveStatus;
            }
            set
            {

                _MVActiveStatus = value;
                OnPropertyChanged("MVActiveStatus");

            }
        }


        public bool EnableDisableStartAbortButton
        {
            get
            {
                return _EnableDisableStartAbortButton;
            }
            set
            {
                _EnableDisableStartAbortButton = value;
                OnPropertyChanged("EnableDisableStartAbortButton");
            }
        }

        public UserControl StartPage
        {
            get
            {
                return _StartPage;
            }
            set
            {
                _StartPage = value;
            }
        }

        public float AsfoundLPO
        {
            get
            {
                return _AsfoundLPO;
            }
            set
            {
                _AsfoundLPO = value;
                OnPropertyChanged("AsfoundLPO");
            }
        }

        public float AsfoundRPO
        {
            get
            {
                return _AsfoundRPO;
            }
            set
            {
                _AsfoundRPO = value;
                OnPropertyChanged("AsfoundRPO");
            }
        }

        public float AsLeftLPO
        {
            get
            {
                return _AsLeftLPO;
            }
            set
            {
                _AsLeftLPO = value;
                OnPropertyChanged("AsLeftLPO");
            }
        }

        public float AsLeftRPO
        {
            get
            {
                return _AsLeftRPO;
            }
            set
            {
                _AsLeftRPO = value;
                OnPropertyChanged("AsLeftRPO");
            }
        }

        public string FRPProgressText
        {
            get
            {
                return _FRPProgressText;
            }
            set
            {
                _FRPProgressText = value;
                OnPropertyChanged("FRPProgressText");
            }
        }
        #endregion
        static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Only stores the view and the context; nothing is subscribed until InitializeViewModel is
        /// called.
        /// </summary>
        public MVFRPPageViewModel(IMVStartPage view, IDeviceContext context) : base(context)
        {
            View = view;
            Device = context.Device;
            ResourceProvider = context.ResourceProvider;
            Context = context;
        }
        /// <summary>
        /// Call once after construction: Initialize runs first, then Back is enabled, then
        /// SubscribeGroup uses _Subscription.
        /// </summary>
        public void InitializeViewModel()
        {
            Initialize();
            IsBackEnabled = true;
            SubscribeGroup();
        }
        private void SubscribeGroup()
        {
            // If the group is missing, this empty collection is still added and the subscription
            // still starts.
            ItemCollection items = new ItemCollection();
            var MVProgressVariablesGroup = Device.GetGroup("MVProgressVars");
            if (MVProgressVariablesGroup != null)
            {
                // Only group items that exist in the device configuration are kept; the subscribed
                // name comes from the configuration's tag definition.
                var mvProgressDataItemNames = from x in MVProgressVariablesGroup.ItemList where ((ProLink.Core.Device)Device).NDDADeviceConfiguration.IsDataItemExists(x.Name) select x.Name;
                foreach (var itemName in mvProgressDataItemNames)
                {
                    var definition = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetDataItemTag(itemName);
                    items.Add(new Item(definition.Name));
                }
            }
            _Subscription.AddItems(items);
            _Subscription.PublishingInterval = 2;
            // Removing the handler before adding it keeps it attached once if SubscribeGroup runs
            // again.
            _Subscription.DeviceSubscriptionEvent -= subscription_DeviceSubscriptionEvent;

            _Subscription.DeviceSubscriptionEvent += subscription_DeviceSubscriptionEvent;
            Device.AddSubscription(_Subscription);
            _Subscription.Subscribe();
        }
        /// <summary>
        /// Pauses the subscription, detaches the handler, then removes the subscription from the
        /// device; a failure while detaching is logged and removal still happens.
        /// </summary>
        public override void UnSubscribe()
        {
            if (_Subscription != null)
            {
                PauseSubscription();
                try
                {
                    _Subscription.DeviceSubscriptionEvent -= subscription_DeviceSubscriptionEvent;
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);

                }
                Device.RemoveSubscription(_Subscription);
            }
        }

        public override void PauseSubscription()
        {
            if (_Subscription != null)
                _Subscription.Unsubscribe();
        }
        private void subscription_DeviceSubscriptionEvent(object sender, SubscriptionEvent eventArgs)
        {
            UpdateItemsValueIfNotChanged(eventArgs.ItemValueResultCollection, eventArgs.DiagnosticInfoColleciton);
            // Outside field-reference-point mode, only the item values are refreshed and no
            // progress handling runs.
            if (Context.Device.MVFieldReferencePoint.IsMVFieldReferencePoint)
            {
                HandleMVProgress(eventArgs.ItemValueResultCollection);
            }
        }

        /// <summary>
        /// Steps run in a fixed order because the final check depends on them: ShowAlgorithmState
        /// can set WaitforDeviceUpdate and SetAbourtStatus can set isMVDone. Example: an event with
        /// AlgorithmState 0 and AbortState 15 arrives after an earlier nonzero state. The report is
        /// skipped for that event and the flag is cleared, and the next event reports the result.
        /// </summary>
        public void HandleMVProgress(ItemValueResultCollection resultCollection)
        {
            if (resultCollection.Contains("AlgorithmProgress"))
            {
                ShowProgress(resultCollection["AlgorithmProgress"]);
            }
            if (resultCollection.Contains("AlgorithmState"))
            {
                ShowAlgorithmState(resultCollection["AlgorithmState"]);
            }

            if (resultCollection.Contains("AbortCode") && resultCollection.Contains("StateAtAbort"))
            {
                SetAbourtStatus(resultCollection["AbortCode"], resultCollection["StateAtAbort"],
                    resultCollection.Contains("StiffnessOutOfLimitsLPO") ? resultCollection["StiffnessOutOfLimitsLPO"] : null,
                    resultCollection.Contains("StiffnessOutOfLimitsRPO") ? resultCollection["StiffnessOutOfLimitsRPO"] : null);
            }

            // The 2-second pause runs on the thread that delivers the subscription event, and
            // ReportVerificationStatus is not called for this event.
            if (isMVDone && !IsMVInProgress && WaitforDeviceUpdate)
            {
                System.Threading.Thread.Sleep(2000);
                WaitforDeviceUpdate = false;
            }
            else
                ReportVerificationStatus();
        }
        // Show Progress
        private void ShowProgress(ItemValueResult dataItem)
        {
            int progress;
            // Only 1 to 100 counts as progress. For example, "45" moves the bar and marks the test
            // started, while "0" or "150" is ignored and leaves the flags unchanged.
            if (Int32.TryParse(Convert.ToString(dataItem.Value), out progress) && (progress > 0 && progress <= 100))
            {
                View.UpdateProgress(progress);
                isTestStarted = true;
                isMVInProgress = true;
            }
        }

        private void ShowAlgorithmState(ItemValueResult dataItem)
        {
            int MvResult;
            if (Int32.TryParse(Convert.ToString(dataItem.Value), out MvResult))
            {
                if (MvResult == 0)
                {
                    isMVInProgress = false;

                    if (isTestStarted)
                    {
                        View.SetButtonState(false); // false - for Abort Start button to be enabled.
                    }
                    else
                    {
                        View.SetButtonState(true); // true - for Abort Start button to be disabled.
                    }
                }
                else
                {
                    isMVInProgress = true;
                    WaitforDeviceUpdate = true; // set the flag to perform a delay later in HandleMVProgress()
                }
                // Passes true when the algorithm is idle (state 0).
                View.ResetOutputBehavior(!isMVInProgress);
                // Maps the numeric state through the "AlgorithmStates" enumeration to a localized
                // label; an unknown code gives an empty string.
                MVActiveStatus = GetMeterVerificationStausString("AlgorithmStates", MvResult.ToString());
                View.SetAlgorithmState(MVActiveStatus);
            }
        }

        /// <summary>
        /// Nothing changes unless both AbortCode and StateAtAbort parse as integers. AbortCode 0
        /// means no abort and the outcome comes from AbortState; any other code is treated as an
        /// abort.
        /// </summary>
        private void SetAbourtStatus(ItemValueResult dataItemAbortCode, ItemValueResult dataItemAbortState, ItemValueResult dataItemLPO, ItemValueResult dataItemRPO)
        {
            int AbortCode, AbortState;
            if (Int32.TryParse(Convert.ToString(dataItemAbortCode.Value), out AbortCode) && Int32.TryParse(Convert.ToString(dataItemAbortState.Value), out AbortState))
            {
                string abortString = string.Empty;

                if (AbortCode == 0)
                {
                    // Clears the abort and done flags on every no-abort report, so isMVDone stays
                    // true only while AbortState remains 15 or 16.
                    isAborted = false;
                    isMVDone = false;
                    isManualAborted = false;
                    switch (AbortState)
                    {
                        case 0:
                            abortStatus = AbortStatus.TRUE;
                            break;
                        case 1:
                            abortStatus = AbortStatus.FALSE;
                            break;
                        // States 15 and 16 mark completion. Example: LPO 0 and RPO 1 give
                        // verificationState false. abortStatus becomes SUCCESS, so the check below
                        // sets isMVAborted and SMVResult 2. With LPO 0 and RPO 0, abortStatus
                        // stays FALSE and SMVResult is 0.
                        case 15:
                        case 16:
                            isMVDone = true; // set this status, in ReportVerificationStatus() -  isMVInProgress  first to false
                            verificationState = GetVerificationState(dataItemLPO, dataItemRPO);
                            abortStatus = verificationState ? AbortStatus.FALSE : AbortStatus.SUCCESS;
                            if (!verificationState)
                            {
                                string abortMessage = ResourceProvider.GetString("IDS_FCFV_FAILED");
                            }
                            else
                            {
                                string abortMessage = ResourceProvider.GetString("IDS_FCFV_SUCCESS");
                            }
                            // 0: PASSED, 1: ABORTED, 2: FAILED
                            Context.Device.SMVResult = verificationState ? 0 : 2;
                            if (abortStatus != AbortStatus.FALSE)
                            {
                                isMVAborted = true;
                                Context.Device.SMVResult = 2;
                            }
                            break;
                        default:
                            abortStatus = AbortStatus.ERROR;
                            break;
                    }
                }
                else
                {
                    // AbortCode 1 is recorded as a manual abort; every nonzero code sets SMVResult
                    // to 1 (aborted).
                    abortStatus = AbortStatus.FALSE;
                    isAborted = true;
                    isManualAborted = (AbortCode == 1) ? true : false;
                    Context.Device.SMVResult = 1;
                }
                // The state label is cleared after any abort code and state pair that parses.
                View.SetMVStateLabel(string.Empty);
            }
        }


        public bool IsLastValueEnabled
        {
            get { return _IsLastValueEnabled; }
            set
            {
                _IsLastValueEnabled = value;
                OnPropertyChanged("IsLastValueEnabled");
            }
        }
        /// <summary>
        /// Looks up the enumeration named by groupName and matches it against the code as a string;
        /// returns an empty string if either the enumeration or the match is absent.
        /// </summary>
        public string GetMeterVerificationStausString(string groupName, string code)
        {
            var verificationStatusEnum = ((ProLink.Core.Device)Device).NDDADeviceConfiguration.GetEnumeration(groupName);

            if (verificationStatusEnum != null)
            {
                // Find the enum matching the current value
                var enumDefinition = verificationStatusEnum.GetItemMatchingValue(code);

                if (enumDefinition != null)
                {
                    return ResourceProvider.GetString(enumDefinition.Label);
                }
            }
            return string.Empty;
        }
        /// <summary>
        /// A missing item (null) or a value that does not parse gives false, the same as an
        /// out-of-limits result.
        /// </summary>
        private bool GetVerificationState(ItemValueResult dataItemLPO, ItemValueResult dataItemRPO)
        {
            bool meterStatus = false;
            int LPOValue, RPOValue;
            if (dataItemLPO != null && dataItemRPO != null && Int32.TryParse(Convert.ToString(dataItemLPO.Value), out LPOValue) && Int32.TryParse(Convert.ToString(dataItemRPO.Value), out RPOValue))
            {
                meterStatus = ((LPOValue == 0) && (RPOValue == 0)) ? true : false;
            }
            return meterStatus;
        }
        /// <summary>
        /// Before a test has started, this only clears the abort text, and only when abortStatus is
        /// FALSE. After that, the completion block and the abort block are checked separately in
        /// the same call. Each one runs only when the algorithm is idle and clears its own flags,
        /// so a given result is shown once.
        /// </summary>
        private void ReportVerificationStatus()
        {
            if (!isTestStarted)
            {
                if (abortStatus == AbortStatus.FALSE)
                {
                    View.SetMVAbortStatus(string.Empty);
                }
                return;
            }

            if (isMVDone)
            {
                if (!IsMVInProgress)
                {

                    isTestStarted = false;
                    isMVDone = false;
                    string status;
                    if (!verificationState)
                    {
                        status = ResourceProvider.GetString("IDS_FCFV_FAILED");
                    }
                    else
                    {
                        status = ResourceProvider.GetString("IDS_FCFV_SUCCESS");
                    }
                    if (verificationState)
                    {
                        // Both the pass and fail branches fill the bar to 100 before showing their
                        // own message.
                        View.UpdateProgress(100);
                        View.MVCompleted();
                    }
                    else
                    {
                        View.UpdateProgress(100); // 100 %
                        View.ShowFailedMsg();
                    }
                }
            }

            if (isAborted && !IsMVInProgress)
            {
                // After an abort, the bar is reset to 0, Back is enabled, Next is disabled and the
                // abort flags are cleared, so a new test can start.
                isTestStarted = false;
                isMVAborted = true;
                SetNavigationWorkFlow(WorkFlowName.AfterAbort);
                View.UpdateProgress(0);
                View.SetMVAbortStatus(string.Empty);
                IsBackEnabled = true;
                isAborted = false;
                isManualAborted = false;
            }
        }

        #region INotifyPropertyChanged Implementation

        /// <summary>
        /// Calls handlers synchronously on the current SynchronizationContext if there is one,
        /// otherwise on UIThreadContext.UIContext; any exception from a handler is logged and not
        /// rethrown.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {

                try
                {
                    if (SynchronizationContext.Current != null)
                    {
                        SynchronizationContext.Current.Send((state) =>
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }, null);
                    }
                    else if (null != PropertyChanged)
                    {
                        UIThreadContext.UIContext.Send((state) =>
                        {
                            PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                        }, null);
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Terminal Image Could not found", ex);


                }


            }
        }
        #endregion INotifyPropertyChanged Implementation
        public event PropertyChangedEventHandler PropertyChanged;
        private bool _IsLastValueEnabled = true;

        /// <summary>
        /// Starts false; InitializeViewModel turns it on.
        /// </summary>
        public bool IsBackEnabled
        {
            get { return _IsBackEnabled; }
            set { _IsBackEnabled = value; OnPropertyChanged("IsBackEnabled"); }
        }
        private bool _IsBackEnabled = false;

        public bool IsNextEnabled
        {
            get { return _IsNextEnabled; }
            set { _IsNextEnabled = value; OnPropertyChanged("IsNextEnabled"); }
        }
        private bool _IsNextEnabled = false;
        /// <summary>
        /// Only AfterMVComplete enables Next; any workflow value not listed leaves both buttons as
        /// they are.
        /// </summary>
        private void SetNavigationWorkFlow(WorkFlowName workFlowName)
        {
            switch (workFlowName)
            {
                case WorkFlowName.BeforeMVStart:
                    IsBackEnabled = false;
                    IsNextEnabled = false;
                    break;
                case WorkFlowName.AfterMVComplete:
                    IsBackEnabled = true;
                    IsNextEnabled = true;
                    break;
                case WorkFlowName.AfterAbort:
                case WorkFlowName.MVFailedOffline:
                case WorkFlowName.ViewPreviousReport:
                case WorkFlowName.ShowGraph:
                case WorkFlowName.ShowReport:
                    IsBackEnabled = true;
                    IsNextEnabled = false;
                    break;
            }
        }
    }
}
