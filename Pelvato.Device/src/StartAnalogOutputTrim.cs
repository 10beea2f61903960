/*
 * Writes the analog output value held by a trim widget to the device, picking the 4 mA or the 20
 * mA trim target from the widget's name. In simulation or offline mode nothing is written and
 * Execute succeeds. A rejected write shows an error box built by DisplayErrorMessage and fails the
 * operation.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.DeviceUI;
using ProLink.Core.Client;
using ProLink.MessageBox;
using NLog;

namespace Pelvato.Device
{
    /// <summary>
    /// Class contains the functionality
    /// to trim Analog Output 
    /// </summary>
    public class StartAnalogOutputTrim : OperationBase
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
     
        /// <summary>
        /// Constructor
        /// </summary>
        public StartAnalogOutputTrim(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {

        }
        /// <summary>
        /// Validate the analog current output value 
        /// before executing
        /// </summary>

        public override bool Execute()
        {

            // Both features must be off before anything is written; otherwise Execute returns true
            // without touching the device.
            if (!Device.IsFeatureEnabled("IsSimulation") && !Device.IsFeatureEnabled("IsOffline"))
            {
                try
                {

                    ItemValueCollection itemValueCollection = new ItemValueCollection();

                    // Widget names other than the two below write nothing and return true.
                    switch (_DeviceWidget.Name)
                    {
                        case "4mATrim1OutputWidget":


                            // The value is read from the widget registered under the same name in
                            // the device context, item SetOutputTo, and written unconverted to
                            // MEAS_PV_CURR_LEVEL.
                            DataItem AnalogOutputItem4 = Device.Context.GetWidget("4mATrim1OutputWidget").GetItem("SetOutputTo");

                            StatusCode statusCode4 = Device.Write("MEAS_PV_CURR_LEVEL", AnalogOutputItem4.Value);

                            // Only an error status stops the operation; any other status lets it
                            // proceed.
                            if (StatusCode.IsError(statusCode4))
                            {
                                DisplayErrorMessage(statusCode4);
                                return false;
                            }

                            break;
                        case "20mATrim1OutputWidget":

                            // The 20 mA widget keeps its value in SetOutputTo20, which is written
                            // to MEAS_PV_CURR_LEVEL_20mA.
                            DataItem AnalogOutputItem20 = Device.Context.GetWidget("20mATrim1OutputWidget").GetItem("SetOutputTo20");

                            StatusCode statusCode20 = Device.Write("MEAS_PV_CURR_LEVEL_20mA", AnalogOutputItem20.Value);

                            if (StatusCode.IsError(statusCode20))
                            {
                                DisplayErrorMessage(statusCode20);
                                return false;
                            }
                            break;
                    }
                }
                catch (Exception ex)
                {
                    
                    // An exception is logged, and the method returns false.
                    log.Error("Exception Captured while Trimming Analog Output", ex);
                    return false;
                }
            }

            return true;
        }
        /// <summary>
        /// Disply Error Message
        /// </summary>
        private StatusCode DisplayErrorMessage(StatusCode _statusCode)
        {
            // The message has three parts: the rejection heading, each device message line looked
            // up as a resource key, and the current local time. The method returns the code it was
            // given, and the callers ignore it.
            StringBuilder errorMessage = new StringBuilder();

            //Write First Line as TransmitterRejectedValue
            errorMessage.Append(_DeviceWidget.ResourceProvider.GetString("TransmitterRejectedValue"));
            errorMessage.Append("\r\n");
            //second part error message from widget
            if (!string.IsNullOrEmpty(_statusCode.Message))
            {

                string prefix = _DeviceWidget.ResourceProvider.GetString("Device") + ": ";
                bool useEmptyPrefix = true;
                string[] newLine = _statusCode.Message.Split(new string[] { "\r\n" }, StringSplitOptions.None);
                foreach (string str in newLine)
                {

                    errorMessage.Append(prefix);
                    errorMessage.Append(_DeviceWidget.ResourceProvider.GetString(str));
                    errorMessage.Append("\r\n");
                    if (useEmptyPrefix)
                    {
                        // After the first line the label is replaced by spaces of the same length,
                        // so later lines line up under the first message text.
                        prefix = new string(' ', prefix.Length);
                        useEmptyPrefix = false;
                    }

                }

            }


            //third part date 
            errorMessage.Append(DateTime.Now.ToString());
            //show messag box
            ProlinkMessageBox.Show(errorMessage.ToString(), _DeviceWidget.ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, System.Windows.MessageBoxImage.Hand);
            return _statusCode;
        }


    }
}
