/*
 * Opens the previous meter verification results wizard and checks whether the device holds a
 * verification run the local database lacks. Launch requires the local database file to exist and
 * be non-empty before opening PreviousTestResultWizard. SyncDataAvailInDevice selects the device's
 * latest datalog entry and reads its run number and start time. It then compares these with the
 * database's highest stored run and, through IsReprotExitst, with the stored report for that run.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.DataEntityLibrary;
using ProLink.MessageBox;
using System;
using System.IO;
using System.Text;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class MVTestResultUseCaseLauncher : IDeviceUseCaseLauncher
    {
        public IDeviceUI UseCaseController { get; set; }

        public IDeviceContext Context { get; set; }

        public DeviceDashboardView MainView { get; set; }

        public Unity.IUnityContainer Container { get; set; }

        public void LaunchTabWidget(LaunchTabWidgetDefinition launchWidgetDefinition)
        {

        } 
       
        public void Launch(string name)
        {
            // A missing file and a zero-length file both get the same error box.
            string strfilePath = ProLink.Core.Util.ProLinkPath.ApplicationPath.ToString() + "\\Database\\ProlinkDB.db";
            if (File.Exists(strfilePath))
            {
                FileInfo infoFile = new FileInfo(strfilePath);
                if (infoFile.Length == 0)
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("databaseNotFound"), Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                    return;
                }
                else if (infoFile.Length > 0)
                {
                    var mvPreviousTestReport = new PreviousTestResultWizard(Container);
                    // A static member, so it is set on the wizard class, for every instance,
                    // before Initialize runs.
                    PreviousTestResultWizard.synchLabel = true;
                    // Set the current Context
                    mvPreviousTestReport.Context = Context;
                    mvPreviousTestReport.Initialize();
                    mvPreviousTestReport.ShowDialog();
                    return;
                }
            }
            else
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("databaseNotFound"), Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return;
            }
        }

        public bool SyncDataAvailInDevice()
        {
            int lastRunNumber = 0;
            int runNumInDevice = 0;
            int maxRuninDB = 0;
            bool IsNewDataAvailable = false;
            // Datalog indices wrap at this count.
            int n_MaxRuns = 20;
            uint initiateTime = 0;

            MeterVerificationContext _dbContext = new MeterVerificationContext();
            MVDeviceData _MVDeviceInfo = new MVDeviceData(Context.Device);
            if (Context.Device.IsGen5Device || Context.Device.IsFRPDevice)
            {
                ushort lastrunNumIndex = Context.Device.ReadValue<ushort>("LastMVRunIndexNumber");
                // Maps the index into 0 to 19: index 7 gives (20+7)%20 = 7 and index 25 gives
                // 45%20 = 5. Other devices keep index 0.
                lastRunNumber = (n_MaxRuns + lastrunNumIndex) % n_MaxRuns;
            }

            // Writing the index selects the datalog entry that is then read. If the write fails,
            // run number and time stay 0, and the second check below is skipped.
            if (StatusCode.IsGood(Context.Device.Write("FCFVDatalog_Index", lastRunNumber)))
            {
                runNumInDevice = Context.Device.ReadValue<ushort>("FCFVDatalog_RunNumber");
                initiateTime = Context.Device.ReadValue<uint>("FCFVDatalog_TimeInitiated");
            }
            
            maxRuninDB = _dbContext.GetOnlineMaxRunNumber(_MVDeviceInfo.CPHartDeviceID, _MVDeviceInfo.SensorSerialNumber, Context.Device.DeviceName);
            // A device run above the highest stored run always counts as new.
            if (runNumInDevice > maxRuninDB)
            {
                IsNewDataAvailable = true;
            }

            // A non-zero run already within range still counts as new when no stored report for it
            // has the same initiation time, for example run 5 already stored but started at a
            // different time.
            if (!IsNewDataAvailable && runNumInDevice > 0)
            {
                IsNewDataAvailable = !IsReprotExitst(_MVDeviceInfo.CPHartDeviceID, _MVDeviceInfo.SensorSerialNumber, runNumInDevice, initiateTime, _dbContext);
            }
            return IsNewDataAvailable;
        }
        


        public void LaunchWidget(string widgetName, string target)
        {

        }
        #region "Check report present"
        /// <summary>
        /// True only when a report exists for this device ID, serial number and run, and its stored
        /// FCFVDatalog_TimeInitiated matches initiateTime.
        /// </summary>
        public bool IsReprotExitst(string strCPHartDeviceID, string strSensorSerialNo, int runNumber, uint initiateTime, MeterVerificationContext _dbContext)
        {
            MVReport mvReport = _dbContext.GetReport(strCPHartDeviceID, strSensorSerialNo, runNumber);
            if (mvReport != null)
            {
                MVData mVDataTimeIncitated = _dbContext.GetMVData(mvReport, "FCFVDatalog_TimeInitiated");
                // The stored value is text, so the time is compared as its decimal string, e.g.
                // 3600 against "3600".
                if ((mVDataTimeIncitated != null) && mVDataTimeIncitated.Value == Convert.ToString(initiateTime) &&
                    (mvReport.RunNumber == runNumber))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
