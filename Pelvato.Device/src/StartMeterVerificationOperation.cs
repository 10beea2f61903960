/*
 * Runs a meter verification from a wizard. Execute writes the test scope and condition picked with
 * the radio buttons to the device, then either starts a worker thread on StartMVOperation or, when
 * the write is refused, shows an error text. The worker polls the device and drives the progress
 * bar, the remaining-time label and the status control, and stops on a final result, a stuck run
 * or lost communication. On a pass or fail result it calls CreateReport and then UpdateDatabase,
 * which share the database context and report held in fields, so CreateReport must run first. The
 * test condition and software revision are kept in static fields between Execute and the database
 * step.
 */
using System;
using System.Text;
using System.Threading;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using NLog;
using ProLink.Controls;
using System.Windows;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.MessageBox;


namespace Pelvato.Device
{
    public class StartMeterVerificationOperation : OperationBase
    {
        /// <summary>
        /// Test condition chosen in Execute: 1, 2 or 3 by radio button, or -1 if none has been
        /// chosen yet; being static, it is shared by every instance and keeps the last chosen
        /// value.
        /// </summary>
        private static int TestCondition = -1;
        /// <summary>
        /// This field and the next hold copies of TestCondition made on the Modbus and the
        /// non-Modbus path; UpdateDatabase stores the one matching the device's protocol.
        /// </summary>
        private static int ModbusTestCondition = -1;
        private static int HARTTestCondition = -1;
        /// <summary>
        /// Worker thread started by Execute; StartMVOperation loops while it is alive.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// Created by CreateReport and used afterwards by UpdateDatabase and AddDataItem, which
        /// read its Report.
        /// </summary>
        private RFMeterVerificationContext _dbContext;
        private MVDeviceData _MVDeviceData;
        private MVTestInfo _TestInfo;
        private MVDeviceInfo _DeviceInfo;
        /// <summary>
        /// Read in Execute; stored as a number for Modbus devices, and as the last part of
        /// SoftwareFieldRev for the others.
        /// </summary>
        private static int SoftwareRevision;
        private RFMVReport _Report;
        private StatusCode statusCode = StatusCode.Bad;
        private string SoftwareFieldRev = string.Empty;
        /// <summary>
        /// Fixed culture, so AddDataItem formats numbers the same way whatever the user's culture
        /// is.
        /// </summary>
        private readonly System.Globalization.CultureInfo Info = new System.Globalization.CultureInfo("en-US");
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        public StartMeterVerificationOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        /// <summary>
        /// Disable the Radio buttons
        /// </summary>
        /// <param name="RadioButton">RadioBtton name</param>
        /// <param name="EnableRadioButton">true/false</param>
        public void DisableRadioButton(string RadioButton, bool EnableRadioButton)
        {
            // True enables the control and false disables it; Execute and StartMVOperation pass
            // false to lock all six buttons and true to unlock them.
            IProLinkControl control = _DeviceWidget.GetControl(RadioButton);
            if (EnableRadioButton)
            {
                control.Enabled = true;
                return;
            }
            control.Enabled = false;
        }

        /// <summary>
        /// Execute Meter verification operation from MeterVerifictionWizard
        /// </summary>
        /// <returns>Status value</returns>
        public override bool Execute()
        {
            

            // The widget stays locked while the run is set up; it is set back to "Enabled" after a
            // refusal other than AccessRestricted, and by StartMVOperation when it finishes.
            this._DeviceWidget.PublishState("Disabled");
            ItemValue itemValue = null;
            ItemResultCollection itemResults = null;
            ItemValueCollection writeValues = new ItemValueCollection();
            ProLink.Core.DiagnosticInfoCollection diagnostics = null;
            // The first three buttons map to meter_verif_test_scope values 0, 1 and 2; the last
            // three map to meter_verif_test_cond_in values 1, 2 and 3.
            string[] MVTest = { "SensorandTransmitter", "Sensoronly", "Transmitteronly", "NoFlowFullPipe", "FlowFullPipe", "emptypipe" }; //all Radio Buttons names
            foreach (string radBtn in MVTest)
            {
                DisableRadioButton(radBtn, false);
            }

            // Each selected button adds one value, so with one scope and one condition chosen, two
            // values go out in the single Write call below. TestCondition changes only when a
            // condition button is selected.
            foreach (string radioBtn in MVTest)
            {
                // A missing data item is skipped, and a null Value converts to false.
                ProLink.Core.Client.DataItem dataItem = this._DeviceWidget.GetItem(radioBtn);
                if (dataItem != null && System.Convert.ToBoolean(dataItem.Value))
                {
                    switch (radioBtn)
                    {
                        case "SensorandTransmitter":
                            ItemValue svalTransmitter = new ItemValue();
                            svalTransmitter.Name = "meter_verif_test_scope";
                            svalTransmitter.Value = 0;
                            itemValue = svalTransmitter;
                            writeValues.Add(itemValue);
                            break;

                        case "Sensoronly":
                            ItemValue sval = new ItemValue();
                            sval.Name = "meter_verif_test_scope";
                            sval.Value = 1;
                            itemValue = sval;
                            writeValues.Add(itemValue);
                            break;

                        case "Transmitteronly":
                            ItemValue tval = new ItemValue();
                            tval.Name = "meter_verif_test_scope";
                            tval.Value = 2;
                            itemValue = tval;
                            writeValues.Add(itemValue);
                            break;

                        case "NoFlowFullPipe":
                            ItemValue val = new ItemValue();
                            val.Name = "meter_verif_test_cond_in";
                            val.Value = 1;
                            itemValue = val;
                            writeValues.Add(itemValue);
                            TestCondition = 1;
                            break;

                        case "FlowFullPipe":
                            ItemValue flowval = new ItemValue();
                            flowval.Name = "meter_verif_test_cond_in";
                            flowval.Value = 2;
                            itemValue = flowval;
                            writeValues.Add(itemValue);
                            TestCondition = 2;
                            break;

                        case "emptypipe":
                            ItemValue emptyPipeVal = new ItemValue();
                            emptyPipeVal.Name = "meter_verif_test_cond_in";
                            emptyPipeVal.Value = 3;
                            itemValue = emptyPipeVal;
                            writeValues.Add(itemValue);
                            TestCondition = 3;
                            break;
                    }
                }
            }           
            // This status decides success for non-Modbus devices; on Modbus it is replaced by the
            // status of the start command below.
            this.statusCode = base.Device.Write(new ProLink.Core.OperationContext(), writeValues, out itemResults, out diagnostics);
            SoftwareRevision = base.Device.ReadValue<System.UInt16>("SoftwareRevision");
            if (base.Device.IsFeatureEnabled("IsModbus"))
            {
                // Modbus devices need an explicit start write. Its status replaces the previous
                // one, so a refused start shows the error even if the setup write succeeded.
                this.statusCode = base.Device.Write("Perform_Meter_Verification", (int)1);
                ModbusTestCondition = TestCondition;
            }
            else
            {                
                HARTTestCondition = TestCondition;
                int universalRevision = base.Device.ReadValue<int>("UniversalRevision");
                int FieldHardwareRevision = base.Device.ReadValue<int>("FieldDeviceRevision");
                // Example: universal revision 7, field device revision 5 and software revision 3
                // give "7.5.3".
                SoftwareFieldRev = System.Convert.ToString(universalRevision) + "." + System.Convert.ToString(FieldHardwareRevision) + "." + System.Convert.ToString(SoftwareRevision);
            }
            if (StatusCode.IsGood(this.statusCode))
            {
                try
                {
                    // StartMVOperation runs off the calling thread, so Execute returns while
                    // polling goes on. An exception while creating or starting the thread is only
                    // logged, and Execute still returns true.
                    this.thread = new Thread(StartMVOperation);
                    this.thread.Start();
                }
                catch (Exception ex)
                {
                    log.Error("Exception captured at Meter verification", ex);
                }
                return true;
            }
            else
            {
                // AccessRestricted gets a fixed multi-line explanation built from resource
                // strings, in place of the device's message text.
                if (this.statusCode.Message == "AccessRestricted")
                {
                    var message = new StringBuilder();
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg"));
                    message.Append("\r\n");
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_MV"));
                    message.Append("\r\n");
                    // The 4-20 mA line is left out only when the device type code is 87 and the
                    // vendor code is 38 together; any other combination includes it.
                    if ((base.Device.Identity.DeviceTypeCode != 87) || ((base.Device.Identity.VendorCode != 38)))
                    {
                        message.Append(this._DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_4_20mA"));
                        message.Append("\r\n");
                    }
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_Sensor_base"));
                    message.Append("\r\n");
                    message.Append(this._DeviceWidget.ResourceProvider.GetString("ReBaseLine_msg_delay"));
                    ProlinkMessageBox.Show(message.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    return false;
                }
                else
                {
                    
                    // Any other refusal re-enables the widget, lists the device message, unlocks
                    // the radio buttons and resets the status to NotStarted, so the user can
                    // choose again.
                    this._DeviceWidget.PublishState("Enabled");
                    var message1 = new StringBuilder();
                    message1.Append(this._DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
                    message1.Append("\r\n");
                  
                    if (!string.IsNullOrEmpty(this.statusCode.Message))
                    {
                        string prefix =
                            this._DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                        bool first = true;
                        // Each line of the device message is used as a resource key. The first
                        // line gets the "Device: " prefix, and later lines get the same number of
                        // spaces so they line up under it; for example, an 8-character prefix
                        // becomes 8 spaces.
                        foreach (var line in this.statusCode.Message.Split(new string[] { "\r\n" },
       StringSplitOptions.None))
                        {
                            message1.Append(prefix);
                            message1.Append(this._DeviceWidget.ResourceProvider.GetString(line));
                            message1.Append("\r\n");
                            if (first)
                            {
                                prefix = new string(' ', prefix.Length);
                                first = false;
                            }
                        }
                    }
                    // The current local time ends the message.
                    message1.Append(DateTime.Now.ToString());
                    ProlinkMessageBox.Show(message1.ToString(), this._DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
                    foreach (string radBtn in MVTest)
                    {
                        DisableRadioButton(radBtn, true);
                    }                    

                    var trimStatusControl = this._DeviceWidget.GetControl("TrimStatus");
                    // The cast yields null if the control is not a status control, and SetStatus
                    // below relies on it being one.
                    var trimStatus = trimStatusControl as IProLinkStatusControl;
                    this._DeviceWidget.ShowControl(trimStatusControl);                    
                    trimStatus.SetStatus("NotStarted");
                    return false;
                }
            }
        }

        /// <summary>
        /// Runs the meter verification and follows its progress
        /// </summary>
        public void StartMVOperation()
        {
            log.Info("Entered the StartMVOpertion");
            // At the start of a run the result control is hidden, and the progress bar, status and
            // time label are shown.
            var valueControl = this._DeviceWidget.GetControl("meter_verif_result");
            var meter_verif_result_value = valueControl as IProLinkStatusControl;
            this._DeviceWidget.HideControl(valueControl);
            var statusControl = this._DeviceWidget.GetControl("TrimStatus");
            var status = statusControl as IProLinkStatusControl;
            var progresBarControl = this._DeviceWidget.GetControl("MVProgressBar");
            var MVProgressBar = progresBarControl as ProLinkProgressBar;
            this._DeviceWidget.ShowControl(progresBarControl);
            this._DeviceWidget.ShowControl(statusControl);
            var timeControl = this._DeviceWidget.GetControl("TimeRemaininig");
            var timeRemaining = timeControl as ProLinkStaticTextBlock;
            this._DeviceWidget.ShowControl(timeControl);
            // State 1 disables every wizard button and sets the long-running operation flag for
            // the length of the run.
            SetButtonState(1);
            // This value is only written to the log.
            int progressBarVlaue = 3;
            // Counts polls toward giving up; see the check at the end of the loop.
            int AchievedCount = 0;
            var operationStart = DateTime.UtcNow;
            // The expected run time is 50 seconds plus 4 minutes, so totalSeconds is 290, and
            // progress and the remaining-time text are measured against operationFinish.
            var operationFinish = operationStart.AddSeconds(50);           
            operationFinish = operationFinish.AddMinutes(4);
            var totalSeconds = (operationFinish - operationStart).TotalSeconds;
            // Read on every poll; only the returned status code and message are used, not the
            // item's value.
            var digitalTrim = new ProLink.Core.Item("DIGITAL_TRIM_FAILURE");
            bool UPDATE_IN_PROGRESS = false;
            // When started from Execute, this.thread is the thread running this loop, so the
            // condition holds and the loop ends only through break or return.
            while (this.thread.IsAlive)
            {
                // Polling stops if the device or the widget is gone.
                if (this.Device == null || this._DeviceWidget == null)
                {
                    break;
                }

                ItemValueResult result = null;
                ProLink.Core.DiagnosticInfo diagnostics = null;
                bool Resume = false;
                StatusCode statusCode = this.Device.Read(new OperationContext(IOPriority.LongRunning), digitalTrim, out  result, out  diagnostics);

                if (base.Device.IsFeatureEnabled("IsModbus"))
                {
                    // Only Modbus devices read this flag; for the others it stays false, so
                    // progress depends on the status message alone.
                    UPDATE_IN_PROGRESS = base.Device.ReadValue<bool>("UPDATE_IN_PROGRESS");              
                }

                // elapsedTime holds the time left until operationFinish, and it turns negative
                // once that time has passed. Example: 145 s after start, 145 s remain and
                // percentage is round(100 × (290 − 145) / 290) = 50; at the finish it is 100, and
                // 290 s later it is 200.
                var elapsedTime = operationFinish - DateTime.UtcNow;
                var totalElapsedTimeSeconds = elapsedTime.TotalSeconds;               
                var percentageCompleted = (int)Math.Round(100 * (totalSeconds - totalElapsedTimeSeconds) / totalSeconds);
                bool status_field_device = true;

                // These three status codes count as failed communication for every protocol; for
                // Modbus, any non-good code does too.
                if ((statusCode.Code == 2150694912) || (statusCode.Code == 2157641728) || (statusCode.Code == 2157772800))
                {
                    status_field_device = false;
                }

                if (base.Device.IsFeatureEnabled("IsModbus"))
                {
                    if (!StatusCode.IsGood(statusCode.Code))
                    {
                        status_field_device = false;
                    }
                }

                if (status_field_device)
                {
                    // Visibility is changed through the application dispatcher because this method
                    // runs on the worker thread.
                    System.Windows.Application.Current.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.Normal, (Action)(() =>
                    {
                        if (MVProgressBar.Visibility != Visibility.Visible)
                        {
                            MVProgressBar.Visibility = Visibility.Visible;
                        }               
                    }));

                    // These messages, or the Modbus update flag, mean the verification is still
                    // running; any other readable status means a result can be read.
                    if ((statusCode.Message == "AutozeroProgress") || (statusCode.Message == "FieldDeviceMalfuntion") || UPDATE_IN_PROGRESS)                                      
                    {
                        // Each in-progress poll restarts the give-up counter, so it grows across
                        // polls only while they keep missing this branch.
                        AchievedCount = 0;
                        status.SetStatus("InProgress");
                        string Message = string.Empty;

                        this._DeviceWidget.ShowControl(timeControl);

                        // With more than a minute left, minutes and seconds are shown; for
                        // example, 2 min 5 s left passes 2 and 5 into the TimeRequiredinFormat
                        // text.
                        if ((elapsedTime.TotalSeconds > 60) && (this._DeviceWidget != null))
                        {
                            status.SetStatus("InProgress");
                            Message = string.Format(this._DeviceWidget.ResourceProvider.GetString("TimeRequiredinFormat"), elapsedTime.Minutes, elapsedTime.Seconds);
                        }
                        else if ((elapsedTime.TotalSeconds <= 60) && (elapsedTime.TotalSeconds > 0) && (this._DeviceWidget != null))
                        {
                            status.SetStatus("InProgress");
                            // In the last minute, only the seconds are shown.
                            Message = string.Format(this._DeviceWidget.ResourceProvider.GetString("TimeRequired"), elapsedTime.Seconds);
                        }
                        else if ((percentageCompleted >= 100) && (percentageCompleted <= 200))
                        {                        
                            // Up to 290 s past the finish (percentage 100 to 200) the bar holds at
                            // 99, and Message stays empty, which clears the time label.
                            status.SetStatus("InProgress");
                            percentageCompleted = 99;
                        }
                        else
                        {
                            // More than 290 s past the finish, the run is treated as stuck, and
                            // Resume feeds the give-up counter below.
                            percentageCompleted = 99;
                            status.SetStatus("DeviceStucked");
                            Resume = true;
                        }
                        MVProgressBar.UpdateProgressBarValue(percentageCompleted);
                        timeRemaining.SetLabelText(Message);

                        log.Info("The value of Progress bar is" + percentageCompleted.ToString());
                    }
                    else
                    { 
                        // Result codes 0 to 3 each have their own handling. Any other value shows
                        // nothing, but it still unlocks the radio buttons and ends the method.
                        int meter_verif_result_item = base.Device.ReadValue<int>("meter_verif_result");
                        log.Info("MV Result is" + meter_verif_result_item.ToString());
                        bool SaveDatabase = false;
                        switch (meter_verif_result_item)
                        {
                            case 0:
                                {
                                    // With 0, the result is shown, the widget re-enabled and the
                                    // buttons set to state 3, and nothing is saved.
                                    meter_verif_result_value.SetStatus("NotRun");
                                    this._DeviceWidget.ShowControl(valueControl);
                                    this._DeviceWidget.HideControl(progresBarControl);
                                    this._DeviceWidget.HideControl(statusControl);
                                    this._DeviceWidget.PublishState("Enabled");
                                    SetButtonState(3);
                                    this._DeviceWidget.HideControl(timeControl);
                                    MVProgressBar.UpdateProgressBarValue(0);
                                    log.Info("MV is not Run");
                                    break;
                                }
                           
                            case 1:
                                {
                                    meter_verif_result_value.SetStatus("Pass");
                                    // Filling the bar and then sleeping 700 ms leaves 100% visible
                                    // before the bar is hidden; a failed result does the same.
                                    MVProgressBar.UpdateProgressBarValue(100);
                                    this._DeviceWidget.ShowControl(valueControl);
                                    System.Threading.Thread.Sleep(700);
                                    this._DeviceWidget.HideControl(progresBarControl);
                                    this._DeviceWidget.HideControl(timeControl);
                                    MVProgressBar.UpdateProgressBarValue(0);
                                    SaveDatabase = true;
                                    log.Info("Meter Verification is passed");
                                    break;
                                }                          
                                case 2:
                                {
                                    meter_verif_result_value.SetStatus("Failed");
                        
                                    MVProgressBar.UpdateProgressBarValue(100);
                                    this._DeviceWidget.ShowControl(valueControl);
                                    System.Threading.Thread.Sleep(700);
                                    this._DeviceWidget.HideControl(progresBarControl);
                                    this._DeviceWidget.HideControl(timeControl);
                                    MVProgressBar.UpdateProgressBarValue(0);
                                    SaveDatabase = true;
                                    log.Info("Meter Verification is Failed");
                                    break;
                                }

                            case 3:
                            {
                                // With 3, controls are rearranged and the result control is shown
                                // without its status being set. Nothing is saved, and the wizard
                                // button state is left as it is.
                                this._DeviceWidget.HideControl(progresBarControl);
                                this._DeviceWidget.ShowControl(valueControl);
                                this._DeviceWidget.HideControl(timeControl);
                                this._DeviceWidget.HideControl(statusControl);

                                MVProgressBar.UpdateProgressBarValue(0);
                                log.Info("Meter Verification is not licensed");
                                break;
                            }
                        }
              
                        // Pass and fail are both saved. CreateReport must come first because
                        // UpdateDatabase and AddDataItem use the context and report it creates.
                        // The 2-second pause keeps DataSaved visible before the next note replaces
                        // it.
                        if(SaveDatabase)
                        {
                            CreateReport(status);
                            UpdateDatabase(status);
                            System.Threading.Thread.Sleep(2000);
                            status.SetStatus("MagMVNextNoteMessage");
                        }

                          // Once a result has been read, the method unlocks the radio buttons and
                          // returns, whatever the result was.
                          foreach (string radBtn in new string[] { "SensorandTransmitter", "Sensoronly", "Transmitteronly", "NoFlowFullPipe", "FlowFullPipe", "emptypipe" })
                          {
                            DisableRadioButton(radBtn, true);
                          }
                          return;
                       
                    }
                }
                else
                {
                    // On failed communication, every such poll hides the progress display, unlocks
                    // the buttons, re-enables the widget and sets wizard state 3.
                    log.Info("Device Communication is lostProgress bar Value" + progressBarVlaue.ToString());
                    this._DeviceWidget.HideControl(progresBarControl);
                    this._DeviceWidget.HideControl(timeControl);

                    
                    // ConnectionLost is shown only when DeviceCommunicationStatus is 1 together
                    // with the first of the failure codes, or together with any non-good code on
                    // Modbus.
                    if ((statusCode.Code == 2150694912) && (Device.DeviceCommunicationStatus == 1))
                    {
                        status.SetStatus("ConnectionLost");
                    }
                    else if (base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        if ((!StatusCode.IsGood(statusCode.Code)) && (Device.DeviceCommunicationStatus == 1))
                        {
                            status.SetStatus("ConnectionLost");
                        }
                    }
                    foreach (string radBtn in new string[] { "SensorandTransmitter", "Sensoronly", "Transmitteronly", "NoFlowFullPipe", "FlowFullPipe", "emptypipe" })
                    {
                        DisableRadioButton(radBtn, true);
                    }
                    this._DeviceWidget.PublishState("Enabled");

                    SetButtonState(3);
                    Resume = true;
                }

                // Each poll with Resume set and DeviceCommunicationStatus 1 adds one. Non-Modbus
                // devices stop once the count exceeds 5, that is on the sixth counted poll, and
                // Modbus devices once it exceeds 10, on the eleventh.
                if ((this.Device != null) && Resume && (Device.DeviceCommunicationStatus == 1))
                {
                    AchievedCount++;
                    int Achievedlimt = 5;

                    if (base.Device.IsFeatureEnabled("IsModbus"))
                    {
                        Achievedlimt = 10;
                    }

                    if (AchievedCount > Achievedlimt)
                    {
                        // Giving up fills and hides the bar, re-enables the widget and clears the
                        // auto_trim_value_Screen hot item.
                        MVProgressBar.UpdateProgressBarValue(100);
                        this._DeviceWidget.HideControl(timeControl);
                        this._DeviceWidget.HideControl(progresBarControl);
                        this._DeviceWidget.PublishState("Enabled");
                        _DeviceWidget.ClearHotItem("auto_trim_value_Screen");                        
                        return;
                    }
                }
            }            
        }
        /// <summary>
        /// apply the button state
        /// </summary>
        /// <param name="value"></param>
        public void SetButtonState(int value)
        {
            // The wizard is looked up by widget name. If it is missing nothing changes, and values
            // other than 1, 2 and 3 are ignored.
            ProLink.Core.Client.IDeviceWidget widget = this.Device.Context.GetWidget("MeterVerificationWizard");
            if (widget != null)
            {
                ProLink.Controls.WizardWidget wizard = widget.Widget as ProLink.Controls.WizardWidget;
                switch (value)
                {
                    // Used while a run is active: all three wizard buttons and the close button
                    // are disabled, and the long-running flag is set.
                    case 1:
                        {
                            wizard.SetButtonState(false, false, false);
                            wizard.SetCloseButtonState(false);
                            this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = true;
                            break;
                        }
                    // Used after data is saved: the first two buttons and the close button are
                    // enabled, and the flag is cleared.
                    case 2:
                        {
                            wizard.SetButtonState(true, true, false);
                            wizard.SetCloseButtonState(true);
                            this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;
                            break;
                        }
                    // Used when a run ends without saving or communication fails: the first and
                    // third buttons are enabled, the close button is left as it was, and the flag
                    // is cleared.
                    case 3:
                        {
                            wizard.SetButtonState(true, false, true);                           
                            this.Device.IsPelvatoLongRunningOperation.PelvatoLongRunningOperationStatus = false;

                            break;
                        }
                }
            }

        }
        /// <summary>
        /// Method to create the report
        /// </summary>
        /// <param name="statusControl">Status control which shows the status in widget screen</param>
        public void CreateReport(IProLinkStatusControl statusControl)
        {
            // Every call creates a new context and report with a new ID. Result is true only when
            // meter_verif_result reads 1, and RunNumber and SourceType are fixed at 1.
            statusControl.SetStatus("DataSaving");           
            _dbContext = new RFMeterVerificationContext();
            _MVDeviceData = new MVDeviceData(base.Device);
            _Report = new RFMVReport();
            _Report.ID = Guid.NewGuid().ToString();
            bool result = base.Device.ReadValue<int>("meter_verif_result") == 1;
            _Report.Result = result;
            _Report.CPHartUniqueID = _MVDeviceData.CPHartDeviceID;
            _Report.SensorSerialNumber = _MVDeviceData.SensorSerialNumber;
            _Report.DateTime = DateTime.UtcNow;
            _Report.RunNumber = 1;
            _Report.SourceType = 1;
            _Report.IsOffline = false;
            _dbContext.AddReport(_Report);
            _TestInfo = new MVTestInfo();
            
            // Test and device info are added and saved only when the MVInfoPropertyGridWidget is
            // found; without it, the report is added here but first saved by UpdateDatabase.
            var myWidget = Device.Context.GetWidget("MVInfoPropertyGridWidget");
            if (myWidget != null)
            {                
                _TestInfo.Company = System.Convert.ToString(myWidget.GetItem("Company").Value);
                _TestInfo.InstrumentOwner = System.Convert.ToString(myWidget.GetItem("InstrumentOwner").Value);
                _TestInfo.Note = System.Convert.ToString(myWidget.GetItem("Note").Value);
                _TestInfo.Telephone = System.Convert.ToString(myWidget.GetItem("Telephone").Value);
                _TestInfo.TestedBy = System.Convert.ToString(myWidget.GetItem("ContactBy").Value);
                _TestInfo.TestName = System.Convert.ToString(myWidget.GetItem("TestName").Value);                
                // Both info records are linked to the report through its generated ID.
                _TestInfo.ReportID = _Report.ID;
                _dbContext.AddTestInfo(_TestInfo);
                _dbContext.Save();
                _DeviceInfo = new MVDeviceInfo();
                _DeviceInfo.Tag = Device.Identity.DeviceTag;
                _DeviceInfo.TransmitterModel = Device.DeviceName;
                string final = null;
                // Device type code 61 reads the final assembly number from a different item; both
                // are read as strings.
                if (Device.Identity.DeviceTypeCode == 61)
                {
                    final = base.Device.ReadValue<string>("FinalAssemblyNumber_Int32");
                    
                }
                else
                {
                    final = base.Device.ReadValue<string>("FinalAssemblyNumber");
                }
                _DeviceInfo.TransmitterSerialNumber = final;
                _DeviceInfo.ReportID = _Report.ID;
                _dbContext.AddDeviceInfo(_DeviceInfo);
                _dbContext.Save();
            }
            log.Info("Started getting report item values"); 
        }


        /// <summary>
        /// Method to update the database
        /// </summary>
        /// <param name="statusControl">status control</param>
        public void UpdateDatabase(IProLinkStatusControl statusControl)
        {
            // Reads every item of the MVReadVariables group in one call and stores each non-null
            // value as a row of the current report. When the read returns no results, nothing is
            // saved and the UI is not re-enabled.
            ProLink.Core.ItemCollection itemCollection = base.Device.GetItemCollectionFromGroup("MVReadVariables");
            ItemValueResultCollection valueResults = new ItemValueResultCollection();
            ProLink.Core.DiagnosticInfoCollection diagnostics = new ProLink.Core.DiagnosticInfoCollection();
            base.Device.Read(new OperationContext(), itemCollection, out valueResults, out diagnostics);
            if (valueResults.Count > 0)
            {
                try
                {
                    if (valueResults != null)
                    {
                        foreach (ItemValueResult itemValueResults in valueResults)
                        {
                            //adding data item to data base
                            if(itemValueResults != null && (itemValueResults.Value != null))
                            { 
                                AddDataItem(itemValueResults.Name, itemValueResults.Value);
                            }                               
                            else
                            {
                                log.Error("Meter Verification--Value not added to dataBase because of null value");
                            }

                            // The device's own value for the test condition is stored first, and
                            // then the condition chosen in Execute is added under the same name,
                            // so both appear in the report.
                            if (itemValueResults.Name == "meter_verif_test_cond_in")
                            {
                                if (base.Device.IsFeatureEnabled("IsModbus"))
                                {
                                    AddDataItem("meter_verif_test_cond_in", ModbusTestCondition);
                                }
                                else
                                {
                                    AddDataItem("meter_verif_test_cond_in", HARTTestCondition);
                                }
                            }
                        }

                        // If the group did not return a test condition, the chosen one is stored
                        // alone.
                        if (!valueResults.Contains("meter_verif_test_cond_in"))
                        {
                            if (base.Device.IsFeatureEnabled("IsModbus"))
                            {
                                AddDataItem("meter_verif_test_cond_in", ModbusTestCondition);
                            }
                            else
                            {
                                AddDataItem("meter_verif_test_cond_in", HARTTestCondition);
                            }
                        }

                        // The software revision is added only if the group lacks it: the number
                        // for Modbus, the dotted string for other devices.
                        if (!valueResults.Contains("SoftwareRevision"))
                        {
                            if (base.Device.IsFeatureEnabled("IsModbus"))
                            {
                               
                                AddDataItem("SoftwareRevision", SoftwareRevision);
                            }
                            else
                            {
                                AddDataItem("SoftwareRevision", SoftwareFieldRev);
                            }
                        }
                        Version Version = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
                        string FourPartVersion = Version.Major.ToString() + "." + Version.Minor.ToString() + "." + Version.Build.ToString() + "." + Version.Revision.ToString();
                        if(_TestInfo !=null)
                        { 
                            _TestInfo.ProlinkVersion = FourPartVersion;
                        }
                       
                         // A single Save writes all the rows added above, together with the
                         // version.
                         _dbContext.Save();
                         log.Info("Values has been saved to data base");
                    }

                    // Reached only when no exception occurs; an exception is logged, and wizard
                    // state 2, the enabled state and DataSaved are then skipped.
                    SetButtonState(2);
                    this._DeviceWidget.PublishState("Enabled");
                    statusControl.SetStatus("DataSaved");
                  
                   
                }
                catch (Exception ex)
                {
                    log.Error(ex.Message);
                }
            }
        }

        /// <summary>
        /// Method to add data item to database
        /// </summary>
        /// <param name="itemName">name of item</param>
        /// <param name="value">value of item</param>
        public void AddDataItem(string itemName, object value)
        {
            MVData data = new MVData();
            data.Name = itemName;
            // Values are stored as text in the en-US format, so 1.5 becomes "1.5" even when the
            // user's culture uses a decimal comma; null stays null.
            data.Value = value == null ? null : Convert.ToString(value, Info);
            // The row is tied to the report held by the context CreateReport created, so this
            // method depends on CreateReport having run first.
            data.ReportID = _dbContext.Report.ID;
            data.RFMVReport = _dbContext.Report;
            _dbContext.AddDeviceData(data);
        }
    }
}
