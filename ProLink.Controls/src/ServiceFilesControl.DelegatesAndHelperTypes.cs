/*
 * Declares private delegate signatures for the ServiceFilesControl partial class. It also holds a
 * bindable settings object that reports historian progress text, visibility and bar value through
 * PropertyChanged, and a static wrapper that hands a raw historian binary in a folder to a native
 * converter and then deletes that binary. The converter receives the folder path and its length,
 * plus sensor and time-zone strings taken from the first two entries of the device info array. A
 * plain label and image pair completes the file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using ProLink.Infrastructure.Events;
using Microsoft.Practices.Composite.Events;
using System.Timers;
using System.ComponentModel;
using NLog;
using System.Runtime.InteropServices;
using System.Runtime.ExceptionServices;



namespace ProLink.Controls
{
    public partial class ServiceFilesControl : ProLinkDataControl
    {
        #region variables

        /// <summary>
        /// Each delegate type fixes the parameter list of one control method so that method can be
        /// wrapped and invoked through a delegate instance.
        /// </summary>
        private delegate bool UpdatestatusTextrDelegate(ServiceLogFileTransferCollection ServiceFiletransfer);
        private delegate bool ServiceStartFileTransferDelegate(String FilePath, String Filename, ProLinkProgressBar ProgressbarControlname, TextBlock StatusControlName);
        private delegate bool ServiceStartAlarmFileTransferDelegate(String FilePath, string Filename, string DestinationPath);
        private delegate void ServiceBeginTransferDelegate();
        private delegate void ServiceExecuteDelegate();
        private delegate void SetStatusFileTransferOperationDelegate(object sender, PropertyChangedEventArgs e);
        private delegate void Hogsettings_PropertyChangedDelegate(object sender, PropertyChangedEventArgs e);
        private delegate bool StartMultipleFileTransferDelegate(String FilePath, List<SDCardTreeViewItem> lstSDcarditems, ProLinkProgressBar ProgressbarControlname, TextBlock StatusControlName);
        private delegate void ServicePreparetoTransferDelegate(List<CheckBox> LstPrepareTansfer);
        private delegate void ProceedHistoricalTransferDelegate();
        private delegate  void _Worker_RunWorkerCompletedDelegate(object sender,RunWorkerCompletedEventArgs e);
        private delegate void _Worker_OneDayRunWorkerCompletedDelegate(object sender, RunWorkerCompletedEventArgs e);
        #endregion
    }

    public class HistoricalServiceFileSettings : INotifyPropertyChanged
    {
        /// <summary>
        /// The progress area starts collapsed and both texts start empty, so nothing is shown until
        /// a caller sets them.
        /// </summary>
        private Visibility _HistorianDataProgressVisibility = Visibility.Collapsed;
        private string _HistorianThirtyDaysProgressTxt = string.Empty;
        private string _HistorianOneDaysProgressTxt = string.Empty;
        private float _progressBarValue = 0;

        public Visibility HistorianDataProgressVisibility
        {
            get { return _HistorianDataProgressVisibility; }
            // Every setter here raises PropertyChanged even when the new value equals the old one.
            set
            {
                _HistorianDataProgressVisibility = value;
                OnPropertyChanged("HistorianDataProgressVisibility");
            }
        }        
        public string HistorianThirtyDaysProgressTxt
        {
            get { return _HistorianThirtyDaysProgressTxt; }

            set
            {
                _HistorianThirtyDaysProgressTxt = value;
                OnPropertyChanged("HistorianThirtyDaysProgressTxt");
            }
        }
        public string HistorianOneDaysProgressTxt
        {
            get { return _HistorianOneDaysProgressTxt; }

            set
            {
                _HistorianOneDaysProgressTxt = value;
                OnPropertyChanged("HistorianOneDaysProgressTxt");
            }
        }
        public float ProgressBarvalue
        {
            get { return _progressBarValue; }

            set
            {
                _progressBarValue = value;
                OnPropertyChanged("ProgressBarvalue");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly for bindings to refresh, including
        /// the lowercase v in ProgressBarvalue; with no subscribers nothing is raised.
        /// </summary>
        protected void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public static class HistorianConvertor
    {
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        public static bool isHistorianTransfered = false;

        /// <summary>
        /// C++ DLL Function Calling
        /// </summary>        
        [DllImport("HistorianConvertor.dll",CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void GiveMeConvertedCSV(string path, string destPath, int length, string sensorInfo, string timeZone, int deviceTypeCode);

        /// <summary>
        /// Convert Historian Binary File To CSV File
        /// </summary>
        /// <param name="path">Historian Binary File Path</param>
        /// <param name="deviceInfo">Device Additional Information</param>
        /// <param name="deviceTypeCode">Device Type Code</param>
        [System.Security.SecurityCritical]
        [HandleProcessCorruptedStateExceptions]
        public static bool ConvertHistorian(string path, string[] deviceInfo,int deviceTypeCode)
        {
            // The source binary is expected under a fixed name directly inside path, and destPath
            // is the same folder with a trailing backslash; for example, C:\Logs gives
            // C:\Logs\raw_his_data.bin and C:\Logs\.
            string srcPath = path + @"\raw_his_data.bin";
            String destPath = path + @"\";
            // deviceInfo must hold at least two entries; a null entry becomes an empty string, but
            // a shorter array throws here, before the try block.
            string sensorInfo = deviceInfo[0] != null ? deviceInfo[0] : string.Empty;
            string timeZone = deviceInfo[1] != null ? deviceInfo[1] : string.Empty;
            try
            {
                // Directory.GetFiles returns full paths built from destPath, so this exact string
                // match succeeds only when the binary sits directly in that folder; otherwise the
                // native call is skipped.
                if (Directory.GetFiles(destPath).Contains(srcPath))
                {
                    // The length passed is that of destPath including its trailing backslash, for
                    // example 8 for C:\Logs\.
                    GiveMeConvertedCSV(srcPath, destPath, destPath.Length, sensorInfo, timeZone, deviceTypeCode);
                }
            }
            catch (Exception ex)
            {
                // Errors from the folder lookup or the native conversion are logged and swallowed;
                // the HandleProcessCorruptedStateExceptions attribute lets corrupted-state
                // exceptions from native code reach this handler too.
                log.Error("HistorianConvertor::  ConvertHistorian : Exception Caught. Exception : ", ex);
            }
            finally
            {
                // The binary is deleted whether or not conversion ran or succeeded, and a failed
                // delete is only logged.
                try
                {
                    if (File.Exists(srcPath))
                    {
                        File.Delete(srcPath);
                    }
                }
                catch (Exception ex)
                {
                    log.Error(string.Format("HistorianConvertor::  ConvertHistorian : Exception Caught. Exception : {0}", ex.Message));
                }
            }
            // The result is false on every path, so it does not tell callers whether conversion
            // happened.
            return false;
        }
    }

    /// <summary>
    /// Holds a label and an image source string without change notification, so bound views do not
    /// see later changes.
    /// </summary>
    public class ErrorBinding 
    {
        public String ErrorLabel { get; set; }
        private String imageSource; 
        public String ImageSource
        {
            get { return imageSource; }
            set { imageSource = value; }
        }
    }
}
