/*
 * Runs a device zero calibration as a background operation and shows its progress in a status
 * control on the widget. Execute confirms unsaved edits with the user, can write the widget's hot
 * items, calls the subclass's StartCalibration, and then returns base.Execute's result.
 * _Worker_DoWork polls the device's calibration-in-progress flag. It first waits up to 10 seconds
 * for the flag to turn on, then up to 350 seconds (or the simulated maximum zero time) for it to
 * turn off, and sends each read through ReportProgress. _Worker_ProgressChanged and
 * _Worker_RunWorkerCompleted turn those reads, and a final read of the failure flag, into
 * CalStatus values. SetCalibrationState maps each CalStatus value to a status text, published
 * widget states and widget events. Device type codes 30 and 7 use one set of item names, and every
 * other code uses the numbered names.
 */
using System;
using System.Linq;
using System.Text;
using System.Data;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Util;
using GALRAVIO.Device;
using ProLink.MessageBox;
using NLog;
using ProLink.Core.UI;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Base for calibrations that share the polling and status flow; subclasses supply only how the
    /// calibration is started and what runs after the final read. _IsCalProgress and IsDisposed are
    /// written on one thread and read on another: the worker loops, Dispose and the completion
    /// handler all touch them.
    /// </summary>
    public abstract class CalibrationOperationBase : BackgroundOperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// When true, Execute writes the widget's pending hot items before starting, and a failed
        /// write stops the calibration with an error box; a subclass can clear it to skip that
        /// write.
        /// </summary>
        protected bool _WriteHotItems = true;
        /// <summary>
        /// Set true by DoWork once the device reports calibration in progress, and back to false
        /// when the flag drops before the second timer runs out.
        /// </summary>
        private bool _IsCalProgress = false;
        /// <summary>
        /// CalibrationOperationBase
        /// </summary>
        public CalibrationOperationBase(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Exposes the same flag that DoWork sets, so outside code reads and can overwrite the
        /// value the completion handler later checks.
        /// </summary>
        public bool IsCalProgress
        {
            get
            {
                return _IsCalProgress;
            }
            set
            {
                _IsCalProgress = value;
            }
        }
        /// <summary>
        /// Set by Dispose and checked by both polling loops in DoWork, so a disposed operation
        /// stops polling and returns before the final read and CalibrationCompleted.
        /// </summary>
        bool IsDisposed;
        /// <summary>
        /// Cancels the worker and detaches all three handlers, so no later progress or completion
        /// callback reaches this object. The worker is then disposed and nulled, and DoWork checks
        /// for null before each ReportProgress.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (_Worker != null)
            {
                _Worker.CancelAsync();
                _Worker.DoWork -= new DoWorkEventHandler(_Worker_DoWork);
                _Worker.ProgressChanged -= new ProgressChangedEventHandler(_Worker_ProgressChanged);
                _Worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(_Worker_RunWorkerCompleted);
                _Worker.Dispose();
                _Worker = null;
            }
            IsDisposed = true;
        }
        /// <summary>
        /// Runs when DoWork ends, with e.Result holding the final read. The failure item looked up
        /// here must match the one DoWork added for the same type code: 30 reads
        /// StatusCalibrationFailure, 7 reads StatusTransmitterFailed, and others read
        /// 8_CalibrationFailure. A true flag gives Failure and anything else gives Success. A
        /// missing item or a value that will not convert is logged and leaves the status as it was.
        /// </summary>
        protected override void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                base._Worker_RunWorkerCompleted(sender, e);
                // A null result, or one of another type, fails this test, so no status change is
                // made.
                if (e.Result is ItemValueResultCollection)
                {
                    ItemValueResultCollection coll = e.Result as ItemValueResultCollection;

                    if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 30)
                    {
                        if (Convert.ToBoolean(coll["StatusCalibrationFailure"].Value) == true)
                        {
                            SetCalibrationState(CalStatus.Failure);
                        }
                        else
                        {
                            SetCalibrationState(CalStatus.Success);
                        }
                    }
                    else if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7)
                    {
                        if (Convert.ToBoolean(coll["StatusTransmitterFailed"].Value) == true)
                        {
                            SetCalibrationState(CalStatus.Failure);
                        }
                        else
                        {
                            SetCalibrationState(CalStatus.Success);
                        }
                    }
                    else
                    {
                        if (Convert.ToBoolean(coll["8_CalibrationFailure"].Value) == true)
                        {
                            SetCalibrationState(CalStatus.Failure);
                        }
                        else
                        {
                            SetCalibrationState(CalStatus.Success);
                        }
                        if (!_IsCalProgress || Convert.ToBoolean(coll["8_CalibrationFailure"].Value) == false)
                        {
                            SetCalibrationState(CalStatus.NotStarted);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        protected void SetCalibrationState(CalStatus calibrationStatus)
        {
            // Every state change goes through the CalibrationStatus control; if the widget has
            // none, the method returns before setting text, publishing states or raising events.
            IProLinkStatusControl control = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (control == null)
                return;
            switch (calibrationStatus)
            {
                case CalStatus.ReadytoRun:
                    control.SetStatus("CalibrationReadytoRun");
                    _DeviceWidget.PublishState("EnableState");
                    _DeviceWidget.PublishState("CalibrationSucessState");
                    break;

                case CalStatus.Starting:
                    control.SetStatus("StartingCalibration");
                    break;

                case CalStatus.Success:
                    // Success splits on the device's IsCalibrationStopped flag, which Execute
                    // clears after each good start. A stopped run shows CalibrationStopped and
                    // raises the partial-status events; otherwise the success events fire.
                    if (_DeviceWidget.Device.IsCalibrationStopped == true)
                    {
                        control.SetStatus("CalibrationStopped");
                        _DeviceWidget.ExecuteEvent("Task7PartialStatus");
                        _DeviceWidget.ExecuteEvent("ECPTask6PartialStatus");
                    }
                    else
                    {
                        control.SetStatus("CalibrationSuccess");
                        _DeviceWidget.ExecuteEvent("Task7SucessStatus");
                        _DeviceWidget.ExecuteEvent("ECPTask6SucessStatus");
                        // Wizard buttons are enabled only when the widget is a popup that names a
                        // non-empty parent wizard.
                        if (_DeviceWidget.Definition.Target == "Popup")
                        {
                            if (_DeviceWidget.Definition.ParentWizard != null && _DeviceWidget.Definition.ParentWizard != string.Empty)
                                SetWizardButtonState(true, _DeviceWidget.Definition.ParentWizard);
                        }
                    }
                    _DeviceWidget.PublishState("CalibrationSucessState");
                    _DeviceWidget.PublishState("EnableState");
                    break;

                case CalStatus.Failure:
                    control.SetStatus("CalibrationFailure");
                    _DeviceWidget.PublishState("StopZeroCalibrationState");
                    _DeviceWidget.PublishState("EnableState");
                    _DeviceWidget.ExecuteEvent("Task7PartialStatus");
                    _DeviceWidget.ExecuteEvent("ECPTask6PartialStatus");
                    break;
                // InProgress publishes DisableState; Success, Failure and ReadytoRun publish
                // EnableState, which later returns the widget to its enabled state.
                case CalStatus.InProgress:
                    control.SetStatus("CalibrationInProgress");
                    _DeviceWidget.PublishState("DisableState");
                    _DeviceWidget.PublishState("PerformAutoZeroState");
                    break;
                case CalStatus.NotStarted:
                    control.SetStatus("CalibrationNotStarted");
                    break;
            }
        }

        /// <summary>
        /// Receives both payload kinds that DoWork reports: a CalStatus (only Starting is sent) is
        /// applied directly, and a poll result is checked for the in-progress flag. Only a true
        /// flag changes the state here, to InProgress; the end of the run is left to the completion
        /// handler.
        /// </summary>
        protected override void _Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            base._Worker_ProgressChanged(sender, e);

            if (e == null
                || e.UserState == null)
            {
                return;
            }

            if (e.UserState is CalStatus)
            {
                SetCalibrationState((CalStatus)e.UserState);
            }
            if (e.UserState is ItemValueResultCollection)
            {

                ItemValueResultCollection results = e.UserState as ItemValueResultCollection;
                try
                {
                    // Item names follow the same type-code split as the collection DoWork reads,
                    // and a missing item throws and is logged.
                    if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 30 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7)
                    {
                        if (Convert.ToBoolean(results["StatusCalibrationInProgress"].Value) == true)
                        {
                            SetCalibrationState(CalStatus.InProgress);
                        }
                    }
                    else
                    {
                        if (Convert.ToBoolean(results["14_CalibrationInProgress"].Value) == true)
                        {
                            SetCalibrationState(CalStatus.InProgress);
                        }
                    }
                }
                catch (Exception ex)
                {
                    log.Error("Exception Captured", ex);
                }
            }
        }

        /// <summary>
        /// Looks up the parent widget by name in the device context and, when it holds a
        /// WizardWidget, passes the given value as both button-state arguments; otherwise nothing
        /// happens.
        /// </summary>
        public void SetWizardButtonState(bool value, string wizardParent)
        {
            IDeviceWidget widget = this.Device.Context.GetWidget(wizardParent);
            if (widget != null)
            {
                WizardWidget wWidget = widget.Widget as WizardWidget;
                if (wWidget != null)
                {
                    if (value == true)
                    {
                        wWidget.SetButtonState(true, true);
                    }
                    else
                    {
                        wWidget.SetButtonState(false, false);
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread in three phases: wait for the in-progress flag to turn on,
        /// wait for it to turn off, then read the failure flag once and hand it to the completion
        /// handler as e.Result.
        /// </summary>
        protected override void _Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            base._Worker_DoWork(sender, e);
            // Starting goes through ReportProgress so the status control is updated by the
            // progress handler rather than from this thread.
            _Worker.ReportProgress(10, CalStatus.Starting);

            ItemCollection itemCollection = new ItemCollection();
            // Only the in-progress item is polled at first; the failure item is added to the same
            // collection after polling ends.
            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 30 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7)
                itemCollection.Add(new Item("StatusCalibrationInProgress"));
            else
                itemCollection.Add(new Item("14_CalibrationInProgress"));

            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diag = null;
            HiPerfTimer timer = new HiPerfTimer();
            // First phase: up to 10 seconds (10000 is passed to Start) waiting for the device to
            // report calibration in progress, ending early as soon as the flag reads true.
            timer.Start(10000);
            while (!timer.IsExpired && !IsDisposed)
            {
                results = null;

                if (StatusCode.IsGood(_DeviceWidget.Device.Read(new OperationContext(), itemCollection, out results, out diag)))
                {
                    // Dispose nulls the worker, so this ends the work instead of reporting through
                    // a worker that is gone.
                    if (_Worker == null)
                        return;
                    _Worker.ReportProgress(10, results);
                }
                if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 30 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7)
                {
                    try
                    {
                        if (Convert.ToBoolean(results["StatusCalibrationInProgress"].Value) == true)
                        {
                            _IsCalProgress = true;
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception captured", ex);
                    }
                }
                else
                {
                    if (results != null && results.Contains("14_CalibrationInProgress"))
                    {
                        try
                        {
                            if (Convert.ToBoolean(results["14_CalibrationInProgress"].Value) == true)
                            {
                                _IsCalProgress = true;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                            log.Error("Exception captured", ex);
                        }
                    }
                    // Polls in this branch are 500 ms apart.
                    Thread.Sleep(500);
                }
            }

            // Second phase: a new timer limits how long the loop waits for the flag to go false.
            timer = new HiPerfTimer();
            // In simulation the limit is MaxZeroTime in seconds, so a value of 30 gives a 30000 ms
            // timer. The simulated device is also told that a calibration is running with no
            // failure, which gives the loop a flag to watch.
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                DataItem di = _DeviceWidget.GetItem("MaxZeroTime");
                if (di != null)
                {
                    int maxzerotime = Convert.ToInt16(di.Value);
                    timer.Start(maxzerotime * 1000);
                    Device.Write("14_CalibrationInProgress", true);
                    Device.Write("8_CalibrationFailure", false);
                }
            }
            else
                timer.Start(350 * 1000);//max 350 seconds for zero attempt
            // Polls once a second; a false flag ends the wait and clears _IsCalProgress. If the
            // timer expires first, _IsCalProgress keeps its value and the final read still
            // follows.
            while (!timer.IsExpired && !IsDisposed)
            {
                results = null;

                if (StatusCode.IsGood(_DeviceWidget.Device.Read(new OperationContext(), itemCollection, out results, out diag)))
                {
                    if (_Worker == null)
                        return;
                    _Worker.ReportProgress(10, results);
                }
                if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 30 || (Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7)
                {
                    if (results != null && results.Contains("StatusCalibrationInProgress"))
                    {
                        try
                        {
                            if (Convert.ToBoolean(results["StatusCalibrationInProgress"].Value) == false)
                            {
                                _IsCalProgress = false;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                             log.Error("Exception Captured", ex);
                        }
                    }
                }
                else
                {
                    if (results != null && results.Contains("14_CalibrationInProgress"))
                    {
                        try
                        {
                            if (Convert.ToBoolean(results["14_CalibrationInProgress"].Value) == false)
                            {
                                _IsCalProgress = false;
                                break;
                            }
                        }
                        catch (Exception ex)
                        {
                             log.Error("Exception Captured", ex);
                        }
                    }
                }
                Thread.Sleep(1000);
            }
            // A disposed operation skips the final read, the result and CalibrationCompleted.
            if (IsDisposed)
                return;
            // Clearing the simulated in-progress flag ends the simulated run on the device side.
            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                Device.Write("14_CalibrationInProgress", false);
            }

            // The failure item joins the in-progress item, so one read returns both, and the
            // completion handler finds the failure item by this same name.
            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 30)
            {
                itemCollection.Add(new Item("StatusCalibrationFailure"));
            }
            else if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7)
            {
                itemCollection.Add(new Item("StatusTransmitterFailed"));
            }
            else
            {
                itemCollection.Add(new Item("8_CalibrationFailure"));
            }
            _DeviceWidget.Device.Read(new OperationContext(), itemCollection, out results, out diag);
            // This becomes e.Result for _Worker_RunWorkerCompleted, which acts on it only when it
            // is an ItemValueResultCollection.
            e.Result = results;
            CalibrationCompleted();
        }

        /// <summary>
        /// Starts the calibration on the device; a false return makes Execute return false before
        /// base.Execute is reached.
        /// </summary>
        protected abstract bool StartCalibration();
        /// <summary>
        /// Called last in DoWork on the worker thread, after the final read; its return value is
        /// not used.
        /// </summary>
        protected abstract bool CalibrationCompleted();
        /// <summary>
        /// Runs on the calling thread. The order is: confirmation, hot-item write, refresh, start,
        /// a blocking status check for type 7 or simulation, and then base.Execute, whose result is
        /// returned.
        /// </summary>
        public override bool Execute()
        {
            bool IsOkay = false;

            //Confirmation of user if started based on modified and unmodified values
            if (_DeviceWidget.IsDirty == true && _DeviceWidget.Name != "Step3ZeroCalibrationMVWidget")
            {
                // A dirty widget, other than Step3ZeroCalibrationMVWidget, asks the user to
                // confirm, and No ends the method before anything is written.
                if (ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("DeathByStupidityMessage"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResults.No)
                    return false;
                IsOkay = true;
            }
            else
                IsOkay = true;

            if (_WriteHotItems)
            {
                if (!(StatusCode.IsGood(_DeviceWidget.WriteHotItems())))
                {
                    // The error text joins the rejection message, the device's write-protection
                    // message and the current time.
                    ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" +
                        _DeviceWidget.ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) +
                                       " \n " + DateTime.Now.ToString(), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Error);
                    return false;
                }
            }

            _DeviceWidget.RefreshAsync();
            if (!IsOkay)
            {
                bool UserConfirmation = false;
                IProLinkControl control = _DeviceWidget.GetControl("ApplySaclingFactor");
                if (UserConfirmation = ProlinkMessageBox.Show(_DeviceWidget.Context.ResourceProvider.GetString("DeathByStupidityMessage"), _DeviceWidget.Context.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, System.Windows.MessageBoxImage.Warning) == MessageBoxResults.No)
                {
                    if (control != null)
                        control.Enabled = true;
                    return false;
                }
                else if(!UserConfirmation)
                {
                    if (control != null)
                        control.Enabled = false;
                }
                IsOkay = true;
            }

            // After a good start IsCalibrationStopped is cleared, so a later Success shows
            // CalibrationSuccess rather than CalibrationStopped.
            bool isOk = StartCalibration();
            if (!isOk)
            {
                return isOk;
            }

            else
                _DeviceWidget.Device.IsCalibrationStopped = false;

            // For type 7 or simulation the status shows InProgress at once, and the thread then
            // sleeps a second before the device is read.
            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7 || Device.IsFeatureEnabled("IsSimulation"))
            {
                SetCalibrationState(CalStatus.InProgress);
                System.Threading.Thread.Sleep(1000);
            }

            if ((Device as ProLink.Core.Device).Identity.DeviceTypeCode == 7 || Device.IsFeatureEnabled("IsSimulation"))
            {
                object obj;
                StatusCode opStatus = StatusCode.Good;
                // Retries the StatusCalibrationInProgress read up to 100 times, 200 ms apart, so
                // about 20 seconds at most. Only a good read status counts, not the value read. If
                // no read succeeds the status becomes Failure, and base.Execute is still called.
                for (int i = 0; i < 100; i++)
                {
                    opStatus = Device.Read("StatusCalibrationInProgress", out obj);
                    if (StatusCode.IsGood(opStatus))
                        break;
                    System.Threading.Thread.Sleep(200);
                }
                if (!StatusCode.IsGood(opStatus))
                    SetCalibrationState(CalStatus.Failure);
            }
            return base.Execute();
        }
    }

    /// <summary>
    /// Starts the zero by reading SetPVMassZeroDummyParam as a bool at below-normal priority; a
    /// false value makes Execute stop, and CalibrationCompleted adds no work.
    /// </summary>
    public class RFT9712DOZeroCalibration : CalibrationOperationBase
    {
        public RFT9712DOZeroCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        protected override bool CalibrationCompleted()
        {
            return true;
        }

        protected override bool StartCalibration()
        {
            OperationContext context = new OperationContext(IOPriority.BelowNormal);
            if (!Device.ReadValue<bool>("SetPVMassZeroDummyParam", context))
            {
                return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Starts the zero by writing 0 to SetPVZeroDummyParam and then reading
    /// StatusCalibrationInProgress with its value discarded; only the write status decides whether
    /// the start succeeded.
    /// </summary>
    public class IFT9701_RFT9712DOZeroCalibration : CalibrationOperationBase
    {
        public IFT9701_RFT9712DOZeroCalibration(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        protected override bool CalibrationCompleted()
        {
            return true;
        }

        protected override bool StartCalibration()
        {
            StatusCode opStatus = Device.Write("SetPVZeroDummyParam", 0);
            Device.ReadValue<bool>("StatusCalibrationInProgress", new OperationContext(IOPriority.BelowNormal));
            if (!StatusCode.IsGood(opStatus))
            {
                return false;
            }
            return true;
        }
    }
}
