/*
 * Drives the page's three status boxes (alerts, meter verification and process effects) from
 * summary values already held on the device object: AlertStatus, SMVResult and ProcessEffects.
 * SetOverallStatus repaints all three when the subscription is set up, after each read and on each
 * device change. On a device change while IsStopSync is set, the mediator also checks the
 * meter-verification datalog. With run number 0 it hides the last-run date. Otherwise,
 * GetLastDateandTime derives a new SMVResult from the newest stored report and the datalog abort
 * code, then repaints the meter box and shows the last run's local date and time.
 */
using System;
using System.Linq;
using System.Text;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;

namespace ProLink.DeviceUI
{
    public class OverallStatusMediator: WidgetMediatorBase, IWidgetMediator
    {
        private readonly Logger _Log = LogManager.GetCurrentClassLogger();

        public OverallStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // Paints the status boxes once from the device values present at subscription time,
            // before any read completes.
            SetOverallStatus();
        }

        public override void  AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetOverallStatus();            
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Without a widget or device there is nothing to repaint, so the change is ignored,
            // including its base handling.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
                return;
            SetOverallStatus();

            // The datalog is consulted only while IsStopSync is true. A run number of 0 is treated
            // as no verification run, so the date layout is hidden.
            if (Device.IsStopSync == true)
            {
                if (Device.ReadValue<ushort>("FCFVDatalog_RunNumber") == 0)
                {
                    _DeviceWidget.HideLayout("SMVRanDate");
                }
                else
                {
                    // GetLastDateandTime also resets SMVResult and repaints the meter box, so the
                    // meter status painted just above by SetOverallStatus may be replaced.
                    GetLastDateandTime();
                }
            }
        }
        
        /// <summary>
        /// method used to set the last meter verification date
        /// </summary>
        /// <param name="lastDate"></param>
        private void SetLastMeterVerificationDateTime(string lastDate)
        {
            // An empty or blank date means no stored report supplied a time, so the time is read
            // from the device datalog instead.
            if (string.IsNullOrWhiteSpace(lastDate))
            {
                DateTime initiateDate = new DateTime();
                /*Read the Last MV Run index and select it in the datalog*/
                ushort index = Device.ReadValue<ushort>("LastMVRunIndexNumber");
                // Writing the last run's index into FCFVDatalog_Index selects that entry, so the
                // datalog reads that follow refer to it. If the write fails, the time is read from
                // whichever entry the datalog currently points to.
                if(StatusCode.IsGood(Device.Write("FCFVDatalog_Index",index)))
                {
                    ushort runNumber = Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
                    /*The value read from the device is a Unix timestamp in seconds since the epoch*/  
                    uint unixTime = Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                    // As in the stored-report path in GetLastDateandTime, the time-zone and
                    // daylight offsets are applied below to give device local time.
                    initiateDate = FromUnixTime(unixTime);                     
                }
                else
                {
                    uint unixTime = Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                    initiateDate = FromUnixTime(unixTime);
                }
                
                // TimeZoneUnits is added as hours, plus one hour when daylight saving is on.
                // Example: unix time 36000 is 10:00 UTC on the epoch day; with TimeZoneUnits -5
                // and daylight saving on, it shows 06:00.
                initiateDate = initiateDate.AddHours(Device.ReadValue<float>("TimeZoneUnits")).AddHours(Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0);

                // Turning the date into a string lets both the datalog path and the caller's date
                // share the parsing below. DateTime.ToString and Convert.ToDateTime both use the
                // current culture.
                lastDate = initiateDate.ToString();
            }
            
            // A string the current culture can't parse makes Convert.ToDateTime throw.
            DateTime lastMeterVerificationDate = Convert.ToDateTime(lastDate);
            String lastMeterVerificationLongDate = lastMeterVerificationDate.ToLongDateString();
            String lastMeterVerificationLongTime = lastMeterVerificationDate.ToLongTimeString();
            String controlText = string.Empty;
            if (string.IsNullOrEmpty(lastMeterVerificationLongDate) || string.IsNullOrEmpty(lastMeterVerificationLongTime))
            {
                _Log.Error("OverallStatusMediator :: SetLastMeterVerificationDateTime() : LongDate or LongTime is Null");
                return;
            }

            /*show the date and time on the LastSMVRun control*/
            ProLink.Core.UI.IProLinkControl lastMeterVerificationControl = _DeviceWidget.GetControl("LastSMVRun");
            if (lastMeterVerificationControl != null)
            {
                ProLinkStaticTextBlock proLink = lastMeterVerificationControl as ProLinkStaticTextBlock;
                // The SMVRanDate layout is shown only when the LastSMVRun control exists. The
                // LastSMVRun resource string receives the long date and long time as its first and
                // second format arguments.
                _DeviceWidget.ShowLayout("SMVRanDate");
                controlText = string.Format(Device.ResourceProvider.GetString("LastSMVRun"), lastMeterVerificationLongDate, lastMeterVerificationLongTime);
                
                if (proLink != null && !string.IsNullOrEmpty(controlText))
                {
                    proLink.SetLabelText(controlText);
                }
            }

        }

        /// <summary>
        /// Derives the meter-verification result. SMVResult becomes 1 when the datalog abort code
        /// is nonzero. Otherwise it is 0 when the newest stored report passed or no report exists,
        /// and 2 when that report failed. The report is looked up by the device's HART ID and
        /// sensor serial number.
        /// </summary>
        public void GetLastDateandTime()
        {
            string lastSMVRun = string.Empty;
            bool result = true;
            bool isFRAbort = false;
            MVDeviceData dev = new MVDeviceData(Device);
            MVReport report = null;
            MeterVerificationContext meterVerificationContext = new MeterVerificationContext();
             report = meterVerificationContext.GetLatestReport(dev.CPHartDeviceID, dev.SensorSerialNumber);
             uint unixTime = 0;
                ushort abortCode = Device.ReadValue<ushort>("FCFVDatalog_AbortCode");
                ushort stateAbort = Device.ReadValue<ushort>("FCFVDatalog_StateAtAbort");
                float timeZoneUnits = Device.ReadValue<float>("TimeZoneUnits");
                bool dayLightSaving = Device.ReadValue<bool>("DayLightSavingsTime");
                /*dayLightSaving: true == 1, false == 0 */
                int daylightadjust = (dayLightSaving == true) ? 1 : 0;         

                if (report != null)
                {
                    // The stored report keeps the start time as text. If that entry is missing,
                    // empty or not a valid unsigned number, unixTime stays 0 and the shown time is
                    // the epoch shifted by the offsets.
                    MVData mVData = meterVerificationContext.GetMVData(report, "FCFVDatalog_TimeInitiated");
                    if (mVData != null)
                    {
                        if (!string.IsNullOrEmpty(mVData.Value))
                        {
                            UInt32.TryParse(mVData.Value.ToString(), out unixTime);
                        }
                    }

                    DateTime dtTimeOrigine = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    dtTimeOrigine = dtTimeOrigine.AddSeconds(unixTime);
                    DateTime lastFrAbortTime = dtTimeOrigine.AddHours(timeZoneUnits).AddHours(daylightadjust);

                    // A non-empty string here makes SetLastMeterVerificationDateTime skip its own
                    // datalog read and show this time instead.
                    lastSMVRun = lastFrAbortTime.ToString();
                    result = report.Result.Value;                        
                }

                // The abort check takes priority: a nonzero abort code gives status 1 even when
                // the stored report passed.
                if (abortCode != 0)
                {
                    isFRAbort = true;
                }

            if (!isFRAbort)
            {
                if (result == true)
                {
                    Device.SMVResult = 0;
                }
                else
                {
                    Device.SMVResult = 2;
                }
            
            }
            else
            {
                Device.SMVResult = 1;

            }
            // The meter box is repainted at once with the new result, and then the date text is
            // updated.
            SetMeterStatus(Device.SMVResult);
            SetLastMeterVerificationDateTime(lastSMVRun);
        }

        /// <summary>
        /// FromUnixTime 
        /// </summary>
        /// <param name="unixTime"></param>
        /// <returns></returns>
        internal DateTime FromUnixTime(long unixTime)
        {
            // The value is counted as seconds from the Unix epoch, and the result is of UTC kind;
            // the time-zone and daylight offsets are added by the callers.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return epoch.AddSeconds(unixTime);                                         
        }

        /// <summary>
        /// Method Used to hide or show the layout.
        /// </summary>
        /// <param name="name"></param>
        /// <param name="status"></param>
        private void HideOrShowControl(string name, bool status)
        {
            // Only ProLinkStackLayout controls are toggled; a missing control, or one of another
            // type, is left alone.
            if (_DeviceWidget == null)
                return;
            ProLink.Core.UI.IProLinkControl control = _DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLink.Controls.ProLinkStackLayout proLinkStackLayout = control as ProLink.Controls.ProLinkStackLayout;
                if (proLinkStackLayout != null)
                {
                    proLinkStackLayout.Visible = status;
                }
            }            
        }

        /// <summary>
        /// Method to set the overall status
        /// </summary>
        private void SetOverallStatus()
        {
            // Both the alert and meter setters write the same GoodStatus, BadStatus and
            // WarningStatus layouts, so the meter status, set second, decides which of them is
            // visible. SetProcessStatus does not touch those layouts.
            SetAlertStatus(Device.AlertStatus);
            
            SetMeterStatus(Device.SMVResult);
            
            switch (Device.ProcessEffects)
            {
                case 0:
                    SetProcessStatus(0, null);
                    break;
                case 1:
                    SetProcessStatus(1, null);
                    break;
                case 2:
                    // Only state 2 carries a failure type: TypeOfProcessEffects true maps to
                    // MPFailure and false to FRFailure. ProcessEffects values other than 0, 1 or 2
                    // leave the process box unchanged.
                    string errorType = (Device.TypeOfProcessEffects == true) ? "MPFailure" : "FRFailure";
                    SetProcessStatus(2, errorType);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Method Used to Set the Alert Status
        /// </summary>
        /// <param name="value"></param>
        private void SetAlertStatus(int value)
        {
            ProLink.Core.UI.IProLinkControl statusBoxActiveAlerts = _DeviceWidget.GetControl("MCAlertsSts");
            if(statusBoxActiveAlerts != null)
            {
                ProLink.Controls.StatusBox statusBox = statusBoxActiveAlerts as ProLink.Controls.StatusBox;
                if(statusBox != null)
                {
                    // Active alerts show Failure, no alerts show Success, and any other
                    // AlertStatus value falls to Warning. The enum members are converted with
                    // Convert.ToInt16 so they can be compared with the integer status.
                    if (value == Convert.ToInt16(DEVICE_STATUS.DEVICE_ACTIVE_ALERTS))
                    {
                        statusBox.SetStatusImage("Failure", null);
                        HideOrShowControl("GoodStatus", false);
                        HideOrShowControl("BadStatus", true);
                        HideOrShowControl("WarningStatus", false);
                    }
                    else if (value == Convert.ToInt16(DEVICE_STATUS.DEVICE_NO_ALERTS))
                    {
                        statusBox.SetStatusImage("Success", null);
                        HideOrShowControl("GoodStatus", true);
                        HideOrShowControl("BadStatus", false);
                        HideOrShowControl("WarningStatus", false);
                    }
                    else
                    {
                        statusBox.SetStatusImage("Warning", null);
                        HideOrShowControl("GoodStatus", false);
                        HideOrShowControl("BadStatus", false);
                        HideOrShowControl("WarningStatus", true);
                    }
                }
            }

        }
        /// <summary>
        /// Method Used to set the Meter status
        /// </summary>
        /// <param name="value"></param>
        private void SetMeterStatus(int result)
        {
            ProLink.Core.UI.IProLinkControl statusBoxMeter = _DeviceWidget.GetControl("MCMeterSts");
            if (statusBoxMeter != null)
            {
                ProLink.Controls.StatusBox statusBox = statusBoxMeter as ProLink.Controls.StatusBox;
                if (statusBox != null)
                {
                    // As GetLastDateandTime sets SMVResult, 1 (abort) shows Warning, 2 (failed
                    // report) shows Failure, and 0 or any other value shows Success.
                    switch (result)
                    {
                        case 1:
                            statusBox.SetStatusImage("Warning", null);
                            HideOrShowControl("GoodStatus", false);
                            HideOrShowControl("BadStatus", false);
                            HideOrShowControl("WarningStatus", true);
                            break;
                        case 2:
                            statusBox.SetStatusImage("Failure", null);
                            HideOrShowControl("GoodStatus", false);
                            HideOrShowControl("BadStatus", true);
                            HideOrShowControl("WarningStatus", false);
                            break;
                        default:
                            statusBox.SetStatusImage("Success", null);
                            HideOrShowControl("GoodStatus", true);
                            HideOrShowControl("BadStatus", false);
                            HideOrShowControl("WarningStatus", false);
                            break;
                    }                                                
                }
            }

        }

        private void SetProcessStatus(int value, string type)
        {
            ProLink.Core.UI.IProLinkControl statusBoxMProcess = _DeviceWidget.GetControl("MCProcessSts");
            if (statusBoxMProcess != null)
            {
                ProLink.Controls.StatusBox statusBox = statusBoxMProcess as ProLink.Controls.StatusBox;
                if (statusBox != null)
                {
                    // For value 2 the failure type serves as both the image key and the second
                    // argument, with the Failure image used when no type is given.
                    // SetOverallStatus always passes a type with 2.
                    if (value == 2)
                    {
                        if (type == null)
                        {
                            statusBox.SetStatusImage("Failure", type);
                        }
                        else
                        {
                            statusBox.SetStatusImage(type, type);
                        }
                    }
                    else if (value == 1)
                    {
                        statusBox.SetStatusImage("Warning", null);
                    }
                    else
                    {
                        statusBox.SetStatusImage("Success", null);
                    }
                }
            }

        }
    }
}
