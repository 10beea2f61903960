/*
 * Drives the meter verification result panel. It reads the most recent verification run from the
 * device's datalog, classifies it as Pass, Fail or Abort, and shows or hides stacks, buttons and
 * text to match. Device reads, user edits and changes to the run-identifying items all lead to
 * ReadLastSMVResult. That method selects the datalog record by writing the last run index, reads
 * six datalog items into the public fields, and then checks the local verification database for
 * the latest report and whether it belongs to this run. The parsed fields persist between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.DataEntityLibrary;
using System.Threading;
using ProLink.Controls;
using ProLink.Core.UI;
using System.Data.Linq;
using System.Data.Linq.Mapping;
using DbLinq.Data.Linq;
using DbLinq.Vendor;



namespace ProLink.DeviceUI
{
    public class MCCurrentMeterStatus : WidgetMediatorBase, IWidgetMediator
    {
        #region Variables
        private readonly NLog.Logger _Log = NLog.LogManager.GetCurrentClassLogger();
        private readonly MeterVerificationContext _dbContext;

        /// <summary>
        /// Values parsed from the selected datalog record. They start at zero or default and keep
        /// their last values when a later device read fails.
        /// </summary>
        public double _LPOStiffness = 0;
        public double _RPOStiffness = 0;
        public ushort _AbortCode = 0;
        public ushort _AbortState = 0;
        public DateTime _SMVRunTime;
        public string _SMVStatus;
        public ushort _RunNumber = 0;
        /// <summary>
        /// Seconds since the Unix epoch, read from FCFVDatalog_TimeInitiated. It feeds the
        /// displayed run time and is passed to IsReportExist.
        /// </summary>
        private UInt32 _InitiateTime = 0;

        public UInt16 _FetchedRunNumber = 0;
        #endregion

        #region Constructor
        public MCCurrentMeterStatus(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
            // Used by IsReportExist for the report list and by the Fail branch to read the stored
            // output state.
            _dbContext = new MeterVerificationContext();
        }
        #endregion

        #region Public Methods
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Because && binds tighter than ||, this is true when any one of the three items is in
            // the result set with a non-null value. Only one refresh runs even if several items
            // match.
            if ((eventArgs.ItemValueResultCollection.Contains("LastMVRunIndexNumber")) &&
                (eventArgs.ItemValueResultCollection["LastMVRunIndexNumber"].Value != null) ||
                (eventArgs.ItemValueResultCollection.Contains("FCFVDatalog_RunNumber")) &&
                (eventArgs.ItemValueResultCollection["FCFVDatalog_RunNumber"].Value != null) ||
                (eventArgs.ItemValueResultCollection.Contains("FCFVDatalog_TimeInitiated")) &&
                (eventArgs.ItemValueResultCollection["FCFVDatalog_TimeInitiated"].Value != null))
            {

                ReadLastSMVResult();
            }
        }
        #endregion
        #region Public Methods
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a change to one of the three run-identifying items, carrying a value, triggers
            // a refresh. Other item changes are handled by the base alone.
            if (((eventArgs.Item.Name == "LastMVRunIndexNumber") &&
                (eventArgs.Item.Value != null)) ||
                ((eventArgs.Item.Name == "FCFVDatalog_RunNumber") &&
                (eventArgs.Item.Value != null)) ||
                ((eventArgs.Item.Name == "FCFVDatalog_TimeInitiated") &&
                (eventArgs.Item.Value != null)))
            {
                ReadLastSMVResult();
            }

        }
        #endregion
        #region Public Methods
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Hot items from the screen source are cleared before the base handles the edit. The
            // panel is then reloaded whichever item the user changed.
            _DeviceWidget.ClearHotItemsBySource("Screen");
            base.UserValueChanged(sender, eventArgs);
            ReadLastSMVResult();
        }
        #endregion

        #region Public Methods
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // For FRP devices other than type code 0x4B, the schedule button is enabled only when
            // the device reports the IsFRPSuccess feature. For other devices this method leaves
            // the button as it is.
            if ((_DeviceWidget.Device.IsFRPDevice) && (_DeviceWidget.Device).Identity.DeviceTypeCode != 0x4B)
            {
                IProLinkControl MCScheduleButton = _DeviceWidget.GetControl("MCSchedule");
                if (MCScheduleButton != null)
                {
                    ProLinkButton MCScheduleBtn = MCScheduleButton as ProLinkButton;
                    if (MCScheduleBtn != null)
                    {
                        MCScheduleBtn.Enabled = _DeviceWidget.Device.IsFeatureEnabled("IsFRPSuccess");
                    }
                }
            }
        }
        #endregion
        #region Load Test Results

        /// <summary>
        /// Refreshes the whole panel from the device and the database. The order inside matters:
        /// the index write must precede the datalog read, and the status must be computed before
        /// the Pass, Fail and Abort branches use it.
        /// </summary>
        public void ReadLastSMVResult()
        {
            ItemValueResultCollection readValues = new ItemValueResultCollection();
            DiagnosticInfoCollection diagnosticInfo = new DiagnosticInfoCollection();
            ItemCollection items = new ItemCollection();

            if (Device == null)
            {
                return;
            }

            HideShowStackControl("HeaderLayout", true);

            // Blocks the calling thread for two seconds before the device is queried.
            Thread.Sleep(2000);

            // While device sync is running, no datalog is read and the panel shows only the
            // no-data message.
            if (!Device.IsStopSync)
            {
                _DeviceWidget.HideLayout("GridContainer");
                HideShowStackControl("Stack7", false);
                HideShowStackControl("NoSMVResult", true);
                SetStaticTextBlock("ResultInfo", Device.ResourceProvider.GetString("NoProLinkData"));
                return;
            }

            // This run index is written to FCFVDatalog_Index so that the following Read returns
            // the items of that run's record.
            var RunNumber = Device.ReadValue<ushort>("LastMVRunIndexNumber");

            items.Add(new Item("FCFVDatalog_StiffnessOutOfLimitsLPO"));
            items.Add(new Item("FCFVDatalog_StiffnessOutOfLimitsRPO"));
            items.Add(new Item("FCFVDatalog_AbortCode"));
            items.Add(new Item("FCFVDatalog_StateAtAbort"));
            items.Add(new Item("FCFVDatalog_TimeInitiated"));
            items.Add(new Item("FCFVDatalog_RunNumber"));

            // If the index write is not good, the read is skipped by short-circuit. When either
            // step fails, the fields keep their previous values, and the date, status and branches
            // below still run with them.
            if (StatusCode.IsGood(Device.Write("FCFVDatalog_Index", RunNumber)) &&
                StatusCode.IsGood(Device.Read(new OperationContext(), items, out readValues, out diagnosticInfo)))
            {
                if (readValues.Contains("FCFVDatalog_StiffnessOutOfLimitsLPO"))
                {
                    // TryParse writes zero when parsing fails, so an unparsable value resets the
                    // field instead of keeping the old one.
                    double.TryParse(readValues["FCFVDatalog_StiffnessOutOfLimitsLPO"].Value.ToString(), out _LPOStiffness);
                }

                if (readValues.Contains("FCFVDatalog_StiffnessOutOfLimitsRPO"))
                {
                    double.TryParse(readValues["FCFVDatalog_StiffnessOutOfLimitsRPO"].Value.ToString(), out _RPOStiffness);
                }

                if (readValues.Contains("FCFVDatalog_AbortCode"))
                {
                    ushort.TryParse(readValues["FCFVDatalog_AbortCode"].Value.ToString(), out _AbortCode);
                }

                if (readValues.Contains("FCFVDatalog_StateAtAbort"))
                {
                    ushort.TryParse(readValues["FCFVDatalog_StateAtAbort"].Value.ToString(), out _AbortState);
                }

                if (readValues.Contains("FCFVDatalog_TimeInitiated"))
                {
                    UInt32.TryParse(readValues["FCFVDatalog_TimeInitiated"].Value.ToString(), out _InitiateTime);
                    // Converted as UTC. For example, 86400 becomes 2 January 1970 00:00. A value
                    // that fails to parse is 0 and shows the epoch itself.
                    _SMVRunTime = FromUnixTime(_InitiateTime);
                }
                if (readValues.Contains("FCFVDatalog_RunNumber"))
                {
                    ushort.TryParse(readValues["FCFVDatalog_RunNumber"].Value.ToString(), out _RunNumber);
                }
            }

            // {0:F} is the full date and long time pattern of the current culture.
            var formattedDateTime = string.Format("{0:F}", _SMVRunTime);

            SetStaticTextBlock("SMVLongDateTime", formattedDateTime);

            // The status string chosen here selects exactly one of the three display branches
            // below.
            _SMVStatus = SMVStatus(_AbortCode, _AbortState, _LPOStiffness, _RPOStiffness);

            SetStatusControl("MeterVerificationResult", _SMVStatus);

            MVReport report = null;

            // Only the newest report for this device and sensor is fetched. Without one, the grid
            // is hidden and the no-data message is shown, while the date and status controls set
            // above keep their new values.
            report = GetDatabaseDetails();

            if (report == null)
            {

                _DeviceWidget.HideLayout("GridContainer");
                HideShowStackControl("Stack7", false);
                HideShowStackControl("NoSMVResult", true);
                SetStaticTextBlock("ResultInfo", Device.ResourceProvider.GetString("NoProLinkData"));
                return;

            }

            _DeviceWidget.ShowLayout("GridContainer");
            HideShowStackControl("Stack1", true);
            HideShowStackControl("Stack2", true);
            HideShowStackControl("ResultStack", true);
            HideShowStackControl("Stack7", true);
            HideShowStackControl("SMVButtons", true);
            // If the resource provider is null, the stacks are shown but no branch text or button
            // state is set.
            if (Device.ResourceProvider != null)
            {
                // Pass shows the transmitter and host stacks. The report button is enabled, and
                // the reason reads ProLinkIII, only when IsReportExist matches this run number;
                // otherwise the button is disabled and the reason reads Device.
                if (_SMVStatus == "Pass")
                {
                    HideShowButton("MCReport", true);
                    HideShowStackControl("NoSMVResult", false);
                    HideShowStackControl("TestResultStack", false);
                    _DeviceWidget.ShowLayout("SMVTransmitterStatus");
                    _DeviceWidget.ShowLayout("SMVHostResultStack");
                    SetStaticTextBlock("ResultInfo", Device.ResourceProvider.GetString("SMVGoodResultLbl"));
                    SetStaticTextBlock("MoreInfo", Device.ResourceProvider.GetString("GoodInfoLbl"));
                    SetStaticTextBlock("SMVResultReasonName", Device.ResourceProvider.GetString("TestHost"));
                    //Check if the record is present in the datatable
                    if (!IsReportExist(_RunNumber, _InitiateTime))
                    {
                        EnableDisableButton("MCReport", false);
                        SetStaticTextBlock("SMVResultReason", Device.ResourceProvider.GetString("Device"));
                    }
                    else
                    {
                        EnableDisableButton("MCReport", true);
                        SetStaticTextBlock("SMVResultReason", Device.ResourceProvider.GetString("ProLinkIII"));
                    }
                }
                // Fail uses the same report check but writes its source into the SMVTest labels
                // and then fills the SMVResultReason labels with a failure reason.
                if (_SMVStatus == "Fail")
                {
                    HideShowButton("MCReport", true);
                    HideShowStackControl("NoSMVResult", false);
                    HideShowStackControl("TestResultStack", true);
                    _DeviceWidget.HideLayout("SMVTransmitterStatus");
                    _DeviceWidget.ShowLayout("SMVHostResultStack");
                    SetStaticTextBlock("ResultInfo", Device.ResourceProvider.GetString("SMVFailedResultLbl"));
                    SetStaticTextBlock("MoreInfo", Device.ResourceProvider.GetString("FailInfoLbl"));
                    SetStaticTextBlock("SMVTestReasonName", Device.ResourceProvider.GetString("TestHost"));
                    //Check if the record is present in the datatable
                    if (!IsReportExist(_RunNumber, _InitiateTime))
                    {
                        EnableDisableButton("MCReport", false);
                        SetStaticTextBlock("SMVTestResultReason", Device.ResourceProvider.GetString("Device"));
                    }
                    else
                    {
                        EnableDisableButton("MCReport", true);
                        SetStaticTextBlock("SMVTestResultReason", Device.ResourceProvider.GetString("ProLinkIII"));
                    }

                    // The reason comes from the stored FRF_MV_Output_State of the latest report. A
                    // missing state or value shows Unknown; a value that does not parse as ushort
                    // leaves the reason labels unchanged.
                    if (_dbContext != null)
                    {
                        MVData FRF_MV_Output_State = _dbContext.GetMVData(report, "FRF_MV_Output_State");

                        if ((FRF_MV_Output_State != null) && (FRF_MV_Output_State.Value != null) && (_dbContext != null))
                        {
                            ushort FailedBit = 0;
                            bool Result = ushort.TryParse(FRF_MV_Output_State.Value, out FailedBit);
                            if (Result == true)
                            {
                                // Keeps only bits 6 through 14. For example, 0x0041 masks to
                                // 0x0040 and yields FaileBit6, while 0x00C0 keeps two bits,
                                // matches no single case and yields Unknown.
                                int Flag = Convert.ToUInt16(FailedBit) & 0x7FC0;

                                string TestHostFaile = CheckReason(Flag);

                                SetStaticTextBlock("SMVResultReasonName", Device.ResourceProvider.GetString("MV_Reason"));
                                SetStaticTextBlock("SMVResultReason", TestHostFaile);
                            }
                        }
                        else
                        {
                            SetStaticTextBlock("SMVResultReasonName", Device.ResourceProvider.GetString("MV_Reason"));
                            SetStaticTextBlock("SMVResultReason", Device.ResourceProvider.GetString("Unknown"));
                        }
                    }
                    else
                    {
                        SetStaticTextBlock("SMVResultReasonName", Device.ResourceProvider.GetString("MV_Reason"));
                        SetStaticTextBlock("SMVResultReason", Device.ResourceProvider.GetString("Unknown"));
                    }
                }
                // Abort hides the report button and both result stacks and shows only the abort
                // message.
                if (_SMVStatus == "Abort")
                {
                    HideShowButton("MCReport", false);
                    HideShowStackControl("NoSMVResult", false);
                    HideShowStackControl("TestResultStack", false);
                    _DeviceWidget.HideLayout("SMVTransmitterStatus");
                    _DeviceWidget.HideLayout("SMVHostResultStack");
                    SetStaticTextBlock("ResultInfo", Device.ResourceProvider.GetString("SMVAbortResultLbl"));
                    SetStaticTextBlock("MoreInfo", Device.ResourceProvider.GetString("FailInfoLbl"));
                    SetStaticTextBlock("SMVResultReasonName", Device.ResourceProvider.GetString("MV_Reason"));
                    // The abort and correction texts are looked up by the decimal abort code in
                    // two device enumerations. For codes 1 and 7 only the abort message is shown.
                    string AbortMsg = GetMeterVerificationStausString("AbortCodeMessage", _AbortCode.ToString());
                    string CorrectionMsg = GetMeterVerificationStausString("AbortCodeCorrectionMessage", _AbortCode.ToString());
                    if (_AbortCode == 1 || _AbortCode == 7)
                    {
                        CorrectionMsg = string.Empty;
                    }
                    SetStaticTextBlock("SMVResultReason", AbortMsg + " " + CorrectionMsg);
                }
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Resolves a code to a localized label through the named enumeration in the device
        /// configuration. It returns an empty string when the group or a matching item is not
        /// found, so the caller shows nothing for unknown codes.
        /// </summary>
        string GetMeterVerificationStausString(string groupName, string code)
        {
            var stringEnumDefinition = Device.NDDADeviceConfiguration.GetEnumeration(groupName);
            if (stringEnumDefinition != null)
            {
                var item = stringEnumDefinition.GetItemMatchingValue(code);

                if (item != null)
                {
                    return Device.ResourceProvider.GetString(item.Label);
                }
            }

            return string.Empty;
        }


        #endregion
        #region Public Methods
        /// <summary>
        /// Fetches all reports for this device and sensor, sorts them by ROWID descending, and
        /// judges the first one only. It returns true when that report's run number equals
        /// runNumber and it did not come from a sensor file, and false for a null or empty list or
        /// any other first report.
        /// </summary>
        public bool IsReportExist(int runNumber, UInt32 initiateTime)
        {

            List<MVReport> reportCollection = null;

            //Get list of all reports for a device
            MVDeviceData deviceData = new MVDeviceData(Device);
            reportCollection = _dbContext.GetCollection(deviceData.CPHartDeviceID,
                    deviceData.SensorSerialNumber, Device.Identity.DeviceName, true);

            if (reportCollection == null)
            {
                return false;
            }

            reportCollection = reportCollection.OrderByDescending(x => x.ROWID).ToList<MVReport>();

            foreach (MVReport report in reportCollection)
            {
                _Log.Info("MeasurementConfidenceMediator::MCCurrentMeterStatus: Run Number for which report is shown is:" + report.RunNumber);
                if (report.RunNumber == runNumber  && report.SourceType != (int)MeterVerificationFileType.SensorFile)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;

        }
        #endregion
        #region Public Methods
        /// <summary>
        /// Creates its own context for this lookup rather than using the field. Callers treat a
        /// null result as having no stored data.
        /// </summary>
        public MVReport GetDatabaseDetails()
        {
            MVDeviceData deviceInfo = new MVDeviceData(Device);
            MeterVerificationContext _dbContext = new MeterVerificationContext();
            MVReport report = _dbContext.GetLatestReport(deviceInfo.CPHartDeviceID,
                            deviceInfo.SensorSerialNumber);
            return report;
        }
        #endregion

        #region Failure Reasons

        /// <summary>
        /// Maps a masked output-state value to a localized reason. A case matches only when exactly
        /// one bit is set, bits 13 and 14 share one text, and every other value, including zero,
        /// gives Unknown.
        /// </summary>
        private string CheckReason(int FailedBit)
        {
            string failureReason = string.Empty;

            switch (FailedBit)
            {
                case 0x0040:
                    failureReason = Device.ResourceProvider.GetString("FaileBit6");
                    break;

                case 0x0080:
                    failureReason = Device.ResourceProvider.GetString("FaileBit7");
                    break;

                case 0x0100:
                    failureReason = Device.ResourceProvider.GetString("FaileBit8");
                    break;

                case 0x0200:
                    failureReason = Device.ResourceProvider.GetString("FaileBit9");
                    break;

                case 0x0400:
                    failureReason = Device.ResourceProvider.GetString("FaileBit10");
                    break;

                case 0x0800:
                    failureReason = Device.ResourceProvider.GetString("FaileBit11");
                    break;

                case 0x1000:
                    failureReason = Device.ResourceProvider.GetString("FaileBit12");
                    break;

                case 0x02000:
                case 0x04000:
                case 0x8000:
                    failureReason = Device.ResourceProvider.GetString("FaileBit13");
                    break;

                default:
                    failureReason = Device.ResourceProvider.GetString("Unknown");
                    break;
            }

            return failureReason;
        }
        #endregion


        #region Public Methods
        /// <summary>
        /// Returns Pass, Fail or Abort as plain strings, which ReadLastSMVResult compares against
        /// and passes to the status control.
        /// </summary>
        private string SMVStatus(int AbortCode, int AbortState, double LPO, double RPO)
        {
            string status;

            // A run counts as finished only with abort code 0 and the Complete abort state;
            // anything else is Abort. For a finished run, any positive sum of the stiffness flags
            // fails it. For example, LPO 0 and RPO 1 give Fail, and 0 and 0 give Pass.
            if ((AbortCode == 0) && (AbortState == (int)StateAtAbort.Complete))
            {
                if ((LPO + RPO) > 0)
                    status = "Fail";
                else
                    status = "Pass";
            }
            else
            {
                status = "Abort";
            }

            return status;
        }
        #endregion

        #region Display Control Methods
        /// <summary>
        /// The display helpers look up a control by name and do nothing when it is absent. The
        /// stack and status helpers also do nothing when the control is of another type.
        /// </summary>
        public void HideShowStackControl(string controlName, bool flag)
        {
            IProLinkControl control = _DeviceWidget.GetControl(controlName);
            if (control != null)
            {
                ProLinkStackLayout controlScreen = control as ProLinkStackLayout;
                if (controlScreen != null)
                {
                    controlScreen.Visible = flag;
                }
            }
        }

        public void HideShowButton(string controlName, bool flag)
        {
            IProLinkControl control = _DeviceWidget.GetControl(controlName);
            if (control != null)
            {
                ProLinkButton controlScreen = control as ProLinkButton;
                controlScreen.Visible = flag;
            }
        }

        public void EnableDisableButton(string controlName, bool flag)
        {
            IProLinkControl control = _DeviceWidget.GetControl(controlName);
            if (control != null)
            {
                ProLinkButton controlScreen = control as ProLinkButton;
                controlScreen.Enabled = flag;
            }
        }

        public void SetStatusControl(string controlName, string status)
        {
            IProLinkStatusControl ss = _DeviceWidget.GetControl(controlName) as IProLinkStatusControl;
            if (ss != null)
            {
                ss.SetStatus(status);
            }
        }

        public void SetStaticTextBlock(string textBlock, string setText)
        {
            IProLinkControl control = _DeviceWidget.GetControl(textBlock);
            if (control != null)
            {
                var box = control as ProLinkStaticTextBlock;
                box.SetLabelText(setText);
            }
        }
   
        #endregion
        #region Time Conversion
        /// <summary>
        /// Adds the given seconds to midnight of 1 January 1970 UTC, so the result has UTC kind.
        /// </summary>
        internal DateTime FromUnixTime(long unixTime)
        {
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);
        }
        #endregion
    }
}
