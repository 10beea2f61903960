/*
 * Starts a health check on the device, follows it on a background worker, and at the end shows the
 * outcome, refreshes the result links and stores a report. Execute clears the started flag, hides
 * the SavetoDB control and writes 1 to DEN_StartHealthCheck; only if that write is good does it
 * clear the abort flag and call the base Execute. The worker polls DEN_HealthCheckResult, marks
 * the check as in progress when it reads 4, and ends with a fresh read passed on as its result.
 * The completion handler turns that value into a status and wizard button states and calls
 * SaveTODB, which reads the report items and writes them through a KDVDataContext method chosen by
 * device features. Dispose sets IsDisposed, which both worker loops and the completion handler
 * test, and detaches the worker.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Util;
using ProLink.DeviceUI;
using System;
using System.ComponentModel;
using System.Windows;

namespace ProLink.Density
{
    internal class KnowDensityVerificationStep4Operation : BackgroundOperationBase, IOperation, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Set by Dispose(true). Both DoWork loops stop at their next loop test once it is true,
        /// and the completion handler then returns without doing anything.
        /// </summary>
        private bool IsDisposed = false;
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region Constructor/Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="KnowDensityVerificationStep4Operation" /> class
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device widget</param>
        public KnowDensityVerificationStep4Operation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        /// <summary>
        /// Executes the operation
        /// </summary>
        /// <returns>True if operation is executed successfully else false</returns>
        public override bool Execute()
        {
            // Reset before the start write so that the completion handler acts only if the worker
            // sees the value 4 during this run. A value left over from an earlier run cannot
            // trigger a report.
            this.Device.IsKDVStarted = false;
            // Hides a save-failure marker left from an earlier run. The completion handler shows
            // it again only if SaveTODB returns false.
            IProLinkStatusControl imageHyperLink = this._DeviceWidget.GetControl("SavetoDB") as IProLinkStatusControl;
            if (imageHyperLink != null)
            {
                imageHyperLink.Visible = false;
            }

            // Writing 1 starts the check. On a bad status the method logs and returns false,
            // without clearing the abort flag or calling the base Execute.
            if (StatusCode.IsGood(this.Device.Write("DEN_StartHealthCheck", 1)))
            {
                // The abort operation in this document sets IsKDVAborted to true. Clearing it here
                // keeps a past abort from blocking this run's completion handling, which requires
                // the flag to be false.
                this.Device.IsKDVAborted = false;
                base.Execute();
            }
            else
            {
                log.Error("Fail to perform Start Operation");
                return false;            
            }
            return true;
        }

        /// <summary>
        /// With true, this flags the object, unhooks the three worker handlers, requests
        /// cancellation, disposes the worker and drops it. The base Dispose then runs in every
        /// case; with false, only the base runs.
        /// </summary>
        protected override void Dispose(bool isDisposable)
        {
            if (isDisposable)
            {
                // Set before the worker is detached so that a DoWork loop still running on the
                // worker thread leaves at its next test of IsDisposed.
                this.IsDisposed = isDisposable;

                if (_Worker != null)
                {
                    _Worker.DoWork -= new DoWorkEventHandler(this._Worker_DoWork);
                    _Worker.ProgressChanged -= new ProgressChangedEventHandler(this._Worker_ProgressChanged);
                    _Worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(this._Worker_RunWorkerCompleted);
                    // CancelAsync only requests cancellation. The loops in this class stop on
                    // IsDisposed, not on a cancellation flag.
                    _Worker.CancelAsync();
                    _Worker.Dispose();
                    _Worker = null;
                }   
            }
            base.Dispose(isDisposable);
        }

        /// <summary>
        /// Save the report to the database
        /// </summary>
        /// <returns>is report saved</returns>
        private bool SaveTODB()
        {
            // Everything runs inside one try. Any exception while collecting, reading or saving is
            // logged, and the method returns false.
            try
            {
                // A new data context is created on each call, and no state is kept between saves.
                KDVDataContext kDVDataContext = new KDVDataContext();
                ItemCollection KDVItemCollection = new ItemCollection();
                ItemCollection KDVDeviceItemCollection = new ItemCollection();

                // Item names from the KDVData group form the report's main items, and names
                // already present are skipped. A missing or empty group leaves the collection
                // empty.
                Group group = this.Device.GetGroup("KDVData");
                if (group != null && group.ItemList.Count > 0)
                {
                    foreach (GroupItemName itemName in group.ItemList)
                    {
                        if (!KDVItemCollection.Contains(itemName.Name))
                        {
                            KDVItemCollection.Add(new Item(itemName.Name));
                        }
                    }
                }

                // The KDVDeviceData group is gathered the same way into the second collection,
                // which becomes the second argument of the save call.
                group = this.Device.GetGroup("KDVDeviceData");
                if (group != null && group.ItemList.Count > 0)
                {
                    foreach (GroupItemName itemName in group.ItemList)
                    {
                        if (!KDVDeviceItemCollection.Contains(itemName.Name))
                        {
                            KDVDeviceItemCollection.Add(new Item(itemName.Name));
                        }
                    }
                }

                // If either collection is empty, nothing is read or stored, yet the method still
                // returns true, so the caller treats the report as saved.
                if (KDVItemCollection.Count > 0 && KDVDeviceItemCollection.Count > 0)
                {
                    ItemValueResultCollection KDVItemValueResultCollection = null;
                    ItemValueResultCollection KDVItemValueResultCollection2 = null;
                    DiagnosticInfoCollection diagnosticInfo = null;
                    OperationContext context = new OperationContext();
                    HiPerfTimer timer = new HiPerfTimer();
                    // The wait before reading is 10 seconds with the IsHart feature and 5 seconds
                    // otherwise.
                    if (Device.IsFeatureEnabled("IsHart"))
                    {
                        timer.Start(10000);
                    }
                    else
                    {
                        timer.Start(5000);
                    }

                    // This empty loop spins until the timer expires, so the reads below start 5 or
                    // 10 seconds after the call.
                    do
                    {
                    }
                    while (!timer.IsExpired);

                    // Reads all main items in one call. These results, together with the customer
                    // fields added below, become the first argument of the chosen save method.
                    StatusCode readStatus = this.Device.Read(context, KDVItemCollection, out KDVItemValueResultCollection, out diagnosticInfo);

                    foreach (ItemValueResult itemValue in KDVItemValueResultCollection)
                    {
                        // A status code of 0 on any single item is enough to mark the whole read
                        // as Good.
                        if ((uint)itemValue.StatusCode == 0u)
                        {
                            readStatus = StatusCode.Good;
                            break;
                        }
                    }

                    // This reassignment replaces the status from the first read and its loop. The
                    // decision below therefore rests on this second read: Good if any of its items
                    // has status code 0, otherwise the status this Read returned.
                    readStatus = this.Device.Read(context, KDVDeviceItemCollection, out KDVItemValueResultCollection2, out diagnosticInfo);
                    foreach (ItemValueResult itemValue in KDVItemValueResultCollection2)
                    {
                        if ((uint)itemValue.StatusCode == 0u)
                        {
                            readStatus = StatusCode.Good;
                            break;
                        }
                    }

                    // Customer details come from the property grid widget when it exists. Without
                    // that widget, the report carries only the values read from the device.
                    IDeviceWidget wd = this.Device.Context.GetWidget("KnownDensityVerificationCustomerInfoPropertyGridWidget");
                    if (wd != null)
                    {
                        ItemValueResult itemValue = new ItemValueResult();
                        object obj = (wd.GetItem("InstrumentOwner")).Value;
                        itemValue.Name = "InstrumentOwner";
                        itemValue.Value = obj;
                        KDVItemValueResultCollection.Add(itemValue);

                        itemValue = new ItemValueResult();
                        obj = (wd.GetItem("Company")).Value;
                        itemValue.Name = "Company";
                        itemValue.Value = obj;
                        KDVItemValueResultCollection.Add(itemValue);

                        itemValue = new ItemValueResult();
                        obj = (wd.GetItem("TestName")).Value;
                        itemValue.Name = "TestName";
                        itemValue.Value = obj;
                        KDVItemValueResultCollection.Add(itemValue);

                        itemValue = new ItemValueResult();
                        obj = (wd.GetItem("ContactBy")).Value;
                        // The grid item ContactBy is stored in the report under the name
                        // ContactName.
                        itemValue.Name = "ContactName";
                        itemValue.Value = obj;
                        KDVItemValueResultCollection.Add(itemValue);

                        itemValue = new ItemValueResult();
                        obj = (wd.GetItem("Telephone")).Value;
                        itemValue.Name = "Telephone";
                        itemValue.Value = obj;
                        KDVItemValueResultCollection.Add(itemValue);

                        itemValue = new ItemValueResult();
                        obj = (wd.GetItem("Note")).Value;
                        itemValue.Name = "Note";
                        itemValue.Value = obj;
                        KDVItemValueResultCollection.Add(itemValue);
                    }

                    // Only a Good read status leads to a save. Otherwise the method returns false,
                    // and the completion handler shows the FailedtoSave marker.
                    if (StatusCode.IsGood(readStatus))
                    {
                        bool KDVProtectionOK;

                        // Branches are tried in order and the first match wins, so OrionCDM
                        // together with IsSTPInterface takes CDM_TPS_AddReport before the plain
                        // OrionCDM branch is reached. Example: a device with both OrionCDM and
                        // IsOrionGasDensity goes to AddReport and never to GDM_AddReport.
                        if (Device.IsFeatureEnabled("OrionCDM") && Device.IsFeatureEnabled("IsSTPInterface"))
                        {
                            KDVProtectionOK = kDVDataContext.CDM_TPS_AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                        else if (Device.IsFeatureEnabled("OrionCDM") || (this.Device.Identity.DeviceTypeCode == 43 && Device.IsFeatureEnabled("IsOrionCDMRemote")))
                        {
                            // Each remote feature counts only when the device type code is 43.
                            // OrionCDM on its own selects AddReport whatever the type code is.
                            KDVProtectionOK = kDVDataContext.AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                        else if (Device.IsFeatureEnabled("IsOrionForkDensity") || (this.Device.Identity.DeviceTypeCode == 43 && Device.IsFeatureEnabled("IsOrionForkDensityRemote")))
                        {
                            KDVProtectionOK = kDVDataContext.FDM_AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                        else if (Device.IsFeatureEnabled("IsOrionVisconic") || (this.Device.Identity.DeviceTypeCode == 43 && Device.IsFeatureEnabled("IsOrionVisconicRemote")))
                        {
                            KDVProtectionOK = kDVDataContext.FVM_AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                        else if (Device.IsFeatureEnabled("IsOrionGasDensity"))
                        {
                            // The gas density branch has no remote variant, unlike the three
                            // branches above it.
                            KDVProtectionOK = kDVDataContext.GDM_AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                        else if (Device.IsFeatureEnabled("IsOrionViscomasterDynamic") || Device.IsFeatureEnabled("IsOrionViscomaster"))
                        {
                            KDVProtectionOK = kDVDataContext.HFVM_AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                        else if (Device.IsFeatureEnabled("OrionSGM"))
                        {
                            KDVProtectionOK = kDVDataContext.SGM_AddReport(KDVItemValueResultCollection, KDVItemValueResultCollection2, this.Device);
                            if (!KDVProtectionOK)
                            {
                                return false;
                            }
                        }
                    }
                    else
                    {
                        return false;
                    }
                }

                // Reached when the chosen save succeeded, when no feature branch matched, or when
                // a collection was empty. All of these count as saved, even though the last two
                // store nothing.
                return true;
            }
            catch (Exception ex)
            {
                // The exception goes only to the log. The caller sees just false and shows the
                // save-failure marker.
                log.Error("failed to add to database while performing KDV", ex);
                return false;            
            }
        }

        /// <summary>
        /// Phase one waits up to ten seconds for the result to reach 4, which means in progress.
        /// Phase two polls until it leaves 4, for up to 350 seconds. The final read becomes
        /// e.Result for the completion handler.
        /// </summary>
        protected override void _Worker_DoWork(object sender, DoWorkEventArgs e)
        {
            // The base handler runs first. Progress 10 with Started is then reported, but this
            // class's ProgressChanged override ignores it.
            base._Worker_DoWork(sender, e);
            _Worker.ReportProgress(10, ProLink.DeviceUI.CalStatus.Started);

            // Only DEN_HealthCheckResult is read, both in the two loops and in the final read.
            ItemCollection itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("DEN_HealthCheckResult"));
            ItemValueResultCollection results = null;
            DiagnosticInfoCollection diagnosticInfo = null;

            HiPerfTimer timer = new HiPerfTimer();

            timer.Start(10000);

            // Shared by both phases. Once phase one has applied the in-progress changes, phase two
            // does not apply them again.
            bool statusChangetoInProgress = false;

            // This first loop reads back to back with no pause until 4 appears, 10 seconds pass,
            // or Dispose runs.
            while (!timer.IsExpired && !this.IsDisposed)
            {
                results = null;
                // Returning here leaves e.Result unset, so the completion handler's type check
                // fails and it does nothing further.
                if (_DeviceWidget == null)
                {
                    return;
                }

                _DeviceWidget.Device.Read(new OperationContext(), itemsToRead, out results, out diagnosticInfo);

                // In simulation, the value read is overwritten with 4, so the first pass always
                // marks the check as in progress and leaves phase one.
                if (this.Device != null && this.Device.IsFeatureEnabled("IsSimulation"))
                {
                    results["DEN_HealthCheckResult"].Value = 4;
                }

                if (results != null && results.Contains("DEN_HealthCheckResult"))
                {
                    try
                    {
                        // Convert.ToInt16 throws on a value it cannot convert. The catch logs it,
                        // and the loop goes on polling.
                        if (Convert.ToInt16(results["DEN_HealthCheckResult"].Value) == 4)
                        {
                            statusChangetoInProgress = true;              
                            // This flag is what allows the completion handler to act. If 4 is
                            // never seen, it stays false from Execute, and the outcome is neither
                            // shown nor saved.
                            this.Device.IsKDVStarted = true;
                            SetCalibrationState(ProLink.DeviceUI.CalStatus.InProgress);
                            // Wizard buttons go to (false, false, false) while the check runs, but
                            // only when the wizard's active widget is this one.
                            ApplyWizardButtonState(true);
                            // The four result links are hidden while the check runs. The
                            // completion handler refreshes them and makes them visible again.
                            string[] latestUiElementNames = new string[]
                            {
                                    "CorrectedTimePeriodSignalOutofRange",
                                    "2_TemperatureStabilityAverageOutofRange",
                                    "4_CaseTempStabilityAverageOutofRange",
                                    "3_DriveGainStabilityAverageOutofRange"
                            };

                            foreach (string uiElementName in latestUiElementNames)
                            {
                                ProlinkImageHyperlinkData item = this._DeviceWidget.GetControl(uiElementName) as ProlinkImageHyperlinkData;
                                if (item != null)
                                {
                                    item.Visible = false;
                                }
                            }
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        log.Error("Exception captured", ex);
                    }
                }
            }

            // If the device never reported 4, this loop leaves on the first other value; otherwise
            // it runs until the result changes, the object is disposed or 350 seconds pass,
            // polling once a second.
            timer = new HiPerfTimer();
            timer.Start(350 * 1000);
            while (!timer.IsExpired && !this.IsDisposed)
            {
                results = null;
                _DeviceWidget.Device.Read(new OperationContext(), itemsToRead, out results, out diagnosticInfo);
                if (results != null && results.Contains("DEN_HealthCheckResult"))
                {
                    // Simulation path: it shows InProgress, writes 4, spins for 20 seconds, then
                    // sets both the local result and the device to 3. The check below therefore
                    // sees 3 and breaks. The 20-second timer replaces the 350-second one.
                    if (this.Device != null && this.Device.IsFeatureEnabled("IsSimulation"))
                    {
                        (this._DeviceWidget.GetControl("DEN_HealthCheckResult") as IProLinkStatusControl).SetStatus("InProgress");
                        this.Device.Write("DEN_HealthCheckResult", 4);
                        timer = new HiPerfTimer();
                        timer.Start(20000);

                        do
                        {
                        }
                        while (!timer.IsExpired);
                        results["DEN_HealthCheckResult"].Value = 3;
                        this.Device.Write("DEN_HealthCheckResult", 3);
                    }

                    try
                    {
                        if (Convert.ToInt16(results["DEN_HealthCheckResult"].Value) == 4)
                        {
                            // Covers a device that reaches 4 only after phase one's 10 seconds.
                            // The same started flag, status, wizard and link changes are applied
                            // here, once.
                            if (!statusChangetoInProgress)
                            {
                                statusChangetoInProgress = true;                 
                                this.Device.IsKDVStarted = true;
                                SetCalibrationState(ProLink.DeviceUI.CalStatus.InProgress);
                                ApplyWizardButtonState(true);
                                string[] latestUiElementNames = new string[]
                                {
                                        "CorrectedTimePeriodSignalOutofRange",
                                        "2_TemperatureStabilityAverageOutofRange",
                                        "4_CaseTempStabilityAverageOutofRange",
                                        "3_DriveGainStabilityAverageOutofRange"
                                };

                                foreach (string uiElementName in latestUiElementNames)
                                {
                                    ProlinkImageHyperlinkData item = this._DeviceWidget.GetControl(uiElementName) as ProlinkImageHyperlinkData;
                                    if (item != null)
                                    {
                                        item.Visible = false;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // Any value other than 4 ends polling. A value of 4 keeps the loop
                            // going, with a one-second pause after each pass.
                            break;
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a logged conversion failure, the loop still pauses and polls again
                        // until the timer or Dispose stops it.
                        log.Error("Exception Captured", ex);
                    }
                }                    
                // The pause comes after every pass, including passes that returned no usable
                // result.
                System.Threading.Thread.Sleep(1000);
            }

            // A fresh read, separate from the loop's last one, becomes e.Result. Example: a device
            // reporting 4 and then 0 ends phase two on the 0, and if this read also returns 0, the
            // completion handler sets Passed.
            if (_DeviceWidget != null)
            {
                _DeviceWidget.Device.Read(new OperationContext(), itemsToRead, out results, out diagnosticInfo);
                e.Result = results;
            }
        }

        protected override void _Worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            base._Worker_RunWorkerCompleted(sender, e);
            // After Dispose, the handler stops here, so no status, link refresh or database save
            // follows.
            if (this.IsDisposed == true)
            {
                return;
            }
            // Continues only when the worker saw 4 in this run and no abort was recorded after
            // Execute. A check aborted midway therefore leaves the status and links as the abort
            // left them.
            if (this.Device.IsKDVStarted && !this.Device.IsKDVAborted)
            {
                // e.Result is unset when the worker returned early, and that skips everything
                // below.
                if (e.Result is ItemValueResultCollection)
                {        
                    // Wizard buttons go back to (true, true, false), again only when this widget
                    // is the wizard's active one.
                    ApplyWizardButtonState(false);
                    ItemValueResultCollection results = e.Result as ItemValueResultCollection;

                    // Simulation forces the result to 0 and writes 0, so a simulated run always
                    // ends as Passed.
                    if (this.Device != null && this.Device.IsFeatureEnabled("IsSimulation"))
                    {
                        results["DEN_HealthCheckResult"].Value = 0;
                        (this._DeviceWidget.GetControl("DEN_HealthCheckResult") as IProLinkStatusControl).SetStatus("Passed");
                        this.Device.Write("DEN_HealthCheckResult", 0);
                    }

                    // 0 maps to Passed, 2 to Failed and 3 to NotRun. Any other value leaves the
                    // status control as it was, yet the links are still refreshed and the save
                    // still runs.
                    if (Convert.ToInt16(results["DEN_HealthCheckResult"].Value) == 0)
                    {
                        SetCalibrationState(ProLink.DeviceUI.CalStatus.Passed);
                    }
                    else if (Convert.ToInt16(results["DEN_HealthCheckResult"].Value) == 2)
                    {
                        SetCalibrationState(ProLink.DeviceUI.CalStatus.Failed);
                    }
                    else if (Convert.ToInt16(results["DEN_HealthCheckResult"].Value) == 3)
                    {
                        SetCalibrationState(ProLink.DeviceUI.CalStatus.NotRun);
                    }

                    string[] uiElementNames = new string[]
                    {
                                    "CorrectedTimePeriodSignalOutofRange",
                                    "2_TemperatureStabilityAverageOutofRange",
                                    "4_CaseTempStabilityAverageOutofRange",
                                    "3_DriveGainStabilityAverageOutofRange"
                    };

                    // The links are refreshed and shown before the save and again after it.
                    foreach (string uiElementName in uiElementNames)
                    {
                        ProlinkImageHyperlinkData item = this._DeviceWidget.GetControl(uiElementName) as ProlinkImageHyperlinkData;
                        if (item != null)
                        {
                            item.UpdateData();
                            item.Visible = true;
                        }
                    }

                    // SaveTODB spins for 5 or 10 seconds before reading, so this handler does not
                    // finish until that time has passed.
                    if (SaveTODB())
                    {
                        // On a successful save, the previous-report table's button is enabled.
                        IProLinkControl previousReportControl = this._DeviceWidget.GetControl("PreviewPreviousReport");
                        if (previousReportControl != null)
                        {
                            (previousReportControl as KDVPreviousReportDataTable).EnableorDisableButton(true);
                        }
                    }
                    else
                    {
                        // On failure, the SavetoDB marker that Execute hid is shown again with the
                        // FailedtoSave status.
                        IProLinkStatusControl imageHyperLink = this._DeviceWidget.GetControl("SavetoDB") as IProLinkStatusControl;
                        if (imageHyperLink != null)
                        {
                            imageHyperLink.Visible = true;
                            imageHyperLink.SetStatus("FailedtoSave");
                        }
                    }

                    foreach (string uiElementName in uiElementNames)
                    {
                        ProlinkImageHyperlinkData item = this._DeviceWidget.GetControl(uiElementName) as ProlinkImageHyperlinkData;

                        if (item != null)
                        {
                            item.UpdateData();
                            item.Visible = true;
                        }
                    }                    
                }
            }
        }

        /// <summary>
        /// Sets a text on the DEN_HealthCheckResult control and publishes a widget state:
        /// InProgress publishes StartState, and NotRun, Passed and Failed publish AbortState. If
        /// that control is missing, nothing is set or published. A status outside these four cases
        /// sets and publishes nothing.
        /// </summary>
        protected void SetCalibrationState(ProLink.DeviceUI.CalStatus calibrationStatus)
        {
            IProLinkStatusControl imageHyperLink = this._DeviceWidget.GetControl("DEN_HealthCheckResult") as IProLinkStatusControl;
            if (imageHyperLink == null)
            {
                return;
            }
            switch (calibrationStatus)
            {
                case ProLink.DeviceUI.CalStatus.NotRun:
                    imageHyperLink.SetStatus("NotRun");
                    this._DeviceWidget.PublishState("AbortState");
                    break;
                case ProLink.DeviceUI.CalStatus.InProgress:
                    imageHyperLink.SetStatus("InProgress");
                    this._DeviceWidget.PublishState("StartState");
                    break;
                case ProLink.DeviceUI.CalStatus.Passed:
                    imageHyperLink.SetStatus("Passed");
                    this._DeviceWidget.PublishState("AbortState");
                    break;
                case ProLink.DeviceUI.CalStatus.Failed:
                    imageHyperLink.SetStatus("failed");
                    this._DeviceWidget.PublishState("AbortState");
                    break;
            }
        }

        /// <summary>
        /// Progress reports, including the one DoWork sends at the start, are ignored here.
        /// </summary>
        protected override void _Worker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }

        /// <summary>
        /// Changes wizard buttons only when the KnownDensityWizard widget exists, is a WizardWidget
        /// and has this widget active. It sets (false, false, false) while running and (true, true,
        /// false) afterwards.
        /// </summary>
        private void ApplyWizardButtonState(bool inProgress)
        {
            ProLink.Core.Client.IDeviceWidget wizardWidget = this.Device.Context.GetWidget("KnownDensityWizard");
            if (wizardWidget != null)
            {
                WizardWidget wizard = wizardWidget.Widget as WizardWidget;
                if (wizard != null && wizard.GetActiveWidegt() == this._DeviceWidget.Definition.Name)
                {
                    if (inProgress)
                    {
                        wizard.SetButtonState(false, false, false);
                    }
                    else
                    {
                        wizard.SetButtonState(true, true, false);
                    }
                }
            }
        }
    }
}
