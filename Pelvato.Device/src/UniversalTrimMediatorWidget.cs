/*
 * Runs the universal trim status poll for UniversalTrimWizard. Subscription sets the TrimStatus
 * control to Started. Each read then locks the wizard buttons, resets the shared TrimCount and
 * starts a background thread running StartUniversalTrim. That thread polls UNIV_TRIM_BAD every 10
 * seconds and ends with DeviceStucked, failed or Passed, restoring the buttons. OnBack resets the
 * count and the status.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using System;
using System.Threading;

namespace Pelvato.Device
{
    public class UniversalTrimMediatorWidget : WidgetMediatorBase
    {
        private static readonly new Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Holds the thread started by the latest read. Each read replaces it, and the polling loop
        /// tests IsAlive on this field.
        /// </summary>
        private Thread thread;
        /// <summary>
        /// The counter is static, so all instances share it and it is reset on Back and when a trim starts.
        /// </summary>
        private static int TrimCount = 0;
        public UniversalTrimMediatorWidget(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            IProLinkStatusControl trimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            trimStatus.SetStatus(UniversalTrimStatus.Started.ToString());
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {

            base.AfterReadItems(source, eventArgs);


            try
            {
                SetButtonState(true);
                TrimCount = 0;
                // A new thread starts on every read and AfterReadItems returns at once; the
                // polling runs on that thread.
                thread = new Thread(StartUniversalTrim);
                thread.Start();


            }
            catch (Exception Ex)
            {

                log.Error("Exception captured at StartUniversalTrim   operation", Ex);
            }

        }


        public void StartUniversalTrim()
        {

            var status = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            while (thread.IsAlive)
            {
                object UNIV_TRIM_BAD;
                // The StatusCode message, not the value, signals that the trim is still running.
                // The value is then treated as a boolean failure flag, and Convert.ToBoolean of
                // null gives false.
                ProLink.Core.StatusCode statusCode = Device.Read("UNIV_TRIM_BAD", out UNIV_TRIM_BAD);
                if (statusCode.Message == "AutozeroProgress")
                {
                    status.SetStatus(UniversalTrimStatus.InProgress.ToString());
                    TrimCount = TrimCount + 1;
                    SetButtonState(true);

                }
                // Worked count: the 15th poll that reports AutozeroProgress ends the loop as
                // DeviceStucked. That is about 140 seconds after start, because the first poll is
                // immediate and the polls are 10 seconds apart.
                if ((statusCode.Message == "AutozeroProgress") && (TrimCount >= 15))
                {
                    status.SetStatus(UniversalTrimStatus.DeviceStucked.ToString());
                    SetButtonState(false);
                    thread.Abort();
                    break;
                }
                else if (Convert.ToBoolean(UNIV_TRIM_BAD))
                {
                    status.SetStatus(UniversalTrimStatus.failed.ToString());
                    SetButtonState(false);
                    thread.Abort();
                    break;
                }
                else if ((statusCode.Message != "AutozeroProgress") && (!Convert.ToBoolean(UNIV_TRIM_BAD)))
                {
                    // Reached when the message is not AutozeroProgress and the flag is false.
                    // Together with the branches above, every poll that does not report
                    // AutozeroProgress ends the loop.
                    status.SetStatus(UniversalTrimStatus.Passed.ToString());
                    SetButtonState(false);
                    thread.Abort();
                    break;

                }
                // Only reached while AutozeroProgress is reported, TrimCount is below 15 and the
                // flag is false.
                Thread.Sleep(10000);
            }
        }

        public override void OnBack()
        {
            base.OnBack();
            TrimCount = 0;
            IProLinkStatusControl trimStatus = _DeviceWidget.GetControl("TrimStatus") as IProLinkStatusControl;
            // Setting the status back to Started clears the previous outcome from the control.
            trimStatus.SetStatus(UniversalTrimStatus.Started.ToString());
        }

        public void SetButtonState(bool value)
        {
            WizardWidget mywidget = Device.Context.GetWidget("UniversalTrimWizard").Widget as WizardWidget;

            // true passes (false, false, false) while the trim runs. false passes (true, false,
            // true) and then reads flow_tube_calibration_number, discarding both the value and the
            // status.
            if (value)
            {
                mywidget.SetButtonState(false, false, false);

            }
            else
            {
                mywidget.SetButtonState(true, false, true);
                object obj = null;
                Device.Read("flow_tube_calibration_number", out obj);
            }
        }

    }
}
