/*
 * Shows the outcome and time of the most recent meter verification run. DeviceValueChanged hides
 * everything while the device's datalog run number is 0. Otherwise it calls GetLatestReport
 * whenever the initiated-time item changes. GetLatestReport takes the result and time from the
 * latest stored report for this device and sensor, then hides both result labels. It then either
 * shows one result label and formats the time through SetLastMeterVerificationDateTime, or, on a
 * nonzero abort code, hides the layouts and results. Device times are Unix seconds shifted by the
 * device's time zone and daylight saving settings.
 */
using System;
using System.Linq;
using System.Text;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using System.Globalization;
using ProLink.MessageBox;
using System.Windows;
using ProLink.DataEntityLibrary;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Description: Widget Mediator  class for the widget that shows last smv details and next smv details
    /// </summary>
    public class MCMeterVerificationLastRun : WidgetMediatorBase
    {
        #region Constructor 

        public MCMeterVerificationLastRun(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }
        
        #endregion

        #region Private Methods
        /// <summary>
        /// Sets the last meter verification date time.
        /// </summary>
        /// <param name="lastDate">The last date.</param>
        private void SetLastMeterVerificationDateTime(string lastDate)
        {
            // A blank date means no stored report was found, so the time is read from the device's
            // verification datalog instead.
            if (string.IsNullOrWhiteSpace(lastDate))
            {
                DateTime dateTimeData = new DateTime();

                ushort LastMVRunIndex = Device.ReadValue<ushort>("LastMVRunIndexNumber");
                // Writing the index selects the datalog record of the last run; if the write
                // fails, the time is still read from whichever record is currently selected.
                if (StatusCode.IsGood(Device.Write("FCFVDatalog_Index", LastMVRunIndex)))
                {
                    Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
                    uint _timeTaken = Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                    dateTimeData = FromUnixTime(_timeTaken);
                }
                else
                {
                    uint _timeTaken = Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
                    dateTimeData = FromUnixTime(_timeTaken);
                }
                // FromUnixTime gives UTC, so this adds the device's time zone offset in hours plus
                // one hour when daylight saving is on; units of -6 with daylight saving shift by
                // -5 hours.
                dateTimeData = dateTimeData.AddHours(Device.ReadValue<float>("TimeZoneUnits")).AddHours(Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0);
                lastDate = dateTimeData.ToString();
            }
            {
                DateTime dtToday = DateTime.Now;
                // Both paths arrive here as text made with the current culture, which this parse
                // reads back.
                DateTime dtLast = Convert.ToDateTime(lastDate);

                // The fixed invariant format guarantees a single space between date and time, so
                // sl[0] is the date and sl[1] the HH:mm time.
                lastDate = dtLast.ToString("MM/dd/yyyy HH:mm", CultureInfo.InvariantCulture); //ProEss-3772 -Always use English (US) culture Format
                string[] sl = lastDate.Split(' ');

                // This counts whole calendar days from the run to today; a run dated after today
                // gives a negative count and is treated like a recent one.
                int _days = (dtToday.Date - dtLast.Date).Days;
                string _tense = string.Empty;
                if (_days <= 1)
                {
                    // With 0 or 1 days, a run on an earlier date reads as yesterday and one on
                    // today's date as today; 2 or more days use the "Last" wording.
                    _tense = dtLast.Date < dtToday.Date ? Device.ResourceProvider.GetString("Yesterday") : Device.ResourceProvider.GetString("Today");
                }
                else
                {
                    _tense = Device.ResourceProvider.GetString("Last");
                }

                // Builds an abbreviation from the first letter of each word of the local standard
                // time zone name, so "Pacific Standard Time" becomes "PST".
                string zoneStandardName = new string(TimeZone.CurrentTimeZone.StandardName.ToString().Split(' ').Select(x => x.First()).ToArray());
                
                string dateMessage = string.Empty;                
                IProLinkControl LastSMVModfied = _DeviceWidget.GetControl("LastSMVModfied");
                IProLinkControl LastSMVRan = _DeviceWidget.GetControl("LastSMVRan");

                if (LastSMVRan != null)
                {
                    ProLinkStaticTextBlock textBlock = null;

                    // Recent runs fill LastSMVModfied with tense, time and zone; older runs fill
                    // LastSMVRan, switch to the Static2 layout and pass the date as a fourth
                    // format argument.
                    if (_days <= 1)
                    {
                        textBlock = LastSMVModfied as ProLinkStaticTextBlock;
                        dateMessage = string.Format(Device.ResourceProvider.GetString("MeterLastModified")
                                                    ,
                                                     _tense
                                                    , sl[1]
                                                    , zoneStandardName
                            );
                    }
                    else
                    {
                        textBlock = LastSMVRan as ProLinkStaticTextBlock;
                        _DeviceWidget.HideLayout("Static1");
                        _DeviceWidget.ShowLayout("Static2");

                        dateMessage = string.Format(
                                                    Device.ResourceProvider.GetString("MeterLastRun")
                                                    ,
                                                     _tense
                                                    , sl[1]
                                                    , zoneStandardName
                                                    , sl[0]
                                                     );
                    }
                    // When the control exists, Static1 is shown for a run within a day; older
                    // runs keep the Static2 layout chosen above.
                    if (textBlock != null)
                    {
                        if (_days <= 1)
                        {
                            _DeviceWidget.HideLayout("Static2");
                            _DeviceWidget.ShowLayout("Static1");
                        }

                        // No text is written if the chosen label is missing or is not a static
                        // text block.
                        textBlock.SetLabelText(dateMessage);
                    }
                }
            }
        }
        #endregion

        #region public methods
        /// <summary>
        /// Gets the latest report to update smv last run time.
        /// </summary>
        public  void GetLatestReport()
        {
            string sDate = string.Empty;
            bool sResult = true;
            bool sAborted = false;
            if (Device== null)
            {
                return;
            }
            MVDeviceData deviceData = new MVDeviceData(Device);
            MVReport report = null;
            MeterVerificationContext context = new MeterVerificationContext();
            // MVDeviceData supplies the HART device ID and sensor serial number that key the
            // stored report lookup.
            report = context.GetLatestReport(deviceData.CPHartDeviceID, deviceData.SensorSerialNumber);
            var abortCode =Device.ReadValue<ushort>("FCFVDatalog_AbortCode");
            ushort abortState = Device.ReadValue<ushort>("FCFVDatalog_StateAtAbort");
            float timeZone = Device.ReadValue<float>("TimeZoneUnits");
            int daylight = Device.ReadValue<bool>("DayLightSavingsTime") ? 1 : 0;
            // Without a stored report, sDate stays empty and sResult stays true, so the success
            // label is shown and the time comes from the device datalog.
            if (report != null)
            {
                // The report time gets the same time zone and daylight saving shift as the device
                // time.
                DateTime dt = Convert.ToDateTime(report.DateTime).AddHours(timeZone).AddHours(daylight);
                sDate = dt.ToString();
                sResult = report.Result.Value;

            }
            // Any nonzero abort code means the last run did not complete, so neither a result nor
            // a time is shown.
            if(abortCode!=0)
            {
                sAborted = true;
            }


            // Both result labels are hidden first so that only the one chosen below ends up
            // visible.
            HideControls();
            if (!sAborted)
            {
                if (sResult)
                {
                    SetResult("IDS_FCFV_SUCCESS");
                }
                else
                {
                    SetResult("IDS_FCFV_FAILED");
                }
                SetLastMeterVerificationDateTime(sDate);
            }
            else
            {
                _DeviceWidget.HideLayout("Static1");
                _DeviceWidget.HideLayout("Static2");
                _DeviceWidget.ShoworHideVisibilityItem("IDS_FCFV_FAILED", false);
                _DeviceWidget.ShoworHideVisibilityItem("IDS_FCFV_SUCCESS", false);
            }

        }
        /// <summary>
        /// Sets the result.
        /// </summary>
        /// <param name="result">The result.</param>
        public void SetResult(string result)
        {
            // The result string serves as both the control name and the resource key for that
            // control's text.
            ProLinkStaticTextBlock textBlockResult = _DeviceWidget.GetControl(result) as ProLinkStaticTextBlock;
            if (textBlockResult != null)
            {
                textBlockResult.Visible = true;
                string dateMessage = string.Format(Device.ResourceProvider.GetString(result)
                               );
                textBlockResult.SetLabelText(dateMessage);
            }
        }

        /// <summary>
        /// Hides the controls.
        /// </summary>
        public void HideControls()
        {
            string[] controls = new string[] {"IDS_FCFV_SUCCESS","IDS_FCFV_FAILED" };
            foreach (var controlName in controls)
            {
                IProLinkControl control = _DeviceWidget.GetControl(controlName);
                if (control != null)
                {
                    _DeviceWidget.HideControl(control);
                }
            }
        }
       
        /// <summary>
        /// Froms the unix time.
        /// </summary>
        /// <param name="unixTime">The unix time.</param>
        /// <returns></returns>
        internal DateTime FromUnixTime(long unixTime)
        {
            // Unix time counts seconds from midnight UTC at the start of 1970, so 86400 yields
            // exactly one day past this epoch, with Kind set to Utc.
            var epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

            return epoch.AddSeconds(unixTime);
        }
        #endregion
        /// <summary>
        /// Devices the value changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="eventArgs">The <see cref="DataItemEventArgs"/> instance containing the event data.</param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // A run number of 0 means no verification has run, so every value change hides the
            // layouts and result labels until a run exists.
            if(Device.ReadValue<ushort>("FCFVDatalog_RunNumber")==0)
            {
                _DeviceWidget.HideLayout("Static1");
                _DeviceWidget.HideLayout("Static2");
                _DeviceWidget.ShoworHideVisibilityItem("IDS_FCFV_FAILED", false);
                _DeviceWidget.ShoworHideVisibilityItem("IDS_FCFV_SUCCESS", false);
                return;
            }

            // Only a change of the run's initiated time triggers a refresh, which rereads the
            // stored report and the device values.
            if (eventArgs.Item.Name == "FCFVDatalog_TimeInitiated")
            {
                GetLatestReport();
            }
        }

    }

        
}
