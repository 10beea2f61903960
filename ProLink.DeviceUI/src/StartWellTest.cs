/*
 * Starts either a purge or a well test on the device. Execute compares the widget's selected well
 * index with the one stored by the previous call. Selecting the same well again asks for
 * confirmation and, when a purge time is set, asks whether to purge. A newly selected well skips
 * both prompts and purges whenever a purge time is set. In simulation or offline mode on device
 * type 70, the well number and name are also recorded under the current power outage log index.
 */
using ProLink.Core;
using System;
using System.Collections.Generic;
using System.Windows;
using NLog;
using ProLink.Core.Client;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// StartWellTest
    /// </summary>
    public class StartWellTest : OperationBase, IOperation
    {
        #region Private Member
            private readonly Logger log = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Maps a power outage log index to the well test number and well name captured for it.
        /// </summary>
        private readonly Dictionary<int, Tuple<int, string>> wellTestData = new Dictionary<int, Tuple<int, string>>();

        string wellName = string.Empty;
        /// <summary>
        /// Starting at -1 makes the first call with any other selected index count as a new
        /// selection, so it shows no prompts.
        /// </summary>
        int wellNo = -1;

        #endregion

        public StartWellTest(IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #region Public Method
        /// <summary>
        /// Execute a StartWellTest operation.
        /// </summary>
        /// <returns></returns>
        public override bool Execute()
        {

            int operationState = Device.ReadValue<int>("NOCState");
            string strResourceString;
            bool isWellNoMatch = false;
            bool purgeConfigured = false;

            EnumDataItem wellNumber = _DeviceWidget.GetItem("WellTestIndex") as EnumDataItem;

            if (wellNumber != null)
            {

                // Example: selecting well 2 twice in a row. The first call stores 2 and shows no
                // prompt; the second finds 2 again and asks. A missing item leaves isWellNoMatch
                // false.
                if (wellNo != Convert.ToInt32(wellNumber.Value))
                {
                    isWellNoMatch = false;
                    wellNo = Convert.ToInt32(wellNumber.Value);
                }
                else
                {
                    isWellNoMatch = true;
                }

            }

            if (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && ((ProLink.Core.Device)Device).Identity.DeviceTypeCode == 70)
                SetWellTestData();
            
            // The index is read from the device, not taken from the widget item. GetPurgeTime also
            // changes the device's WellCfgIndex as a side effect.
            int currentWEllTestIndex = Device.ReadValue<int>("WellTestIndex");
            if (GetPurgeTime(currentWEllTestIndex) > 0)
                purgeConfigured = true;

            if (isWellNoMatch)
            {
                strResourceString = "NOCWellPerformenceStartTestMessage";

                MessageBoxResults startTestResults = ProlinkMessageBox.Show(ResourceProvider.GetString(strResourceString),
                       ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

                if (startTestResults == MessageBoxResults.No || startTestResults == MessageBoxResults.Cancel)
                {
                    return false;
                }

                if (purgeConfigured)
                {
                    strResourceString = "NOCWellPerformencePurgeMessage";

                    MessageBoxResults purgeTestResuts = ProlinkMessageBox.Show(ResourceProvider.GetString(strResourceString),
                        ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.YesNo, MessageBoxImage.Information);

                    //On Cancel or No Purge is not performed, Start Well Test is performed
                    if (purgeTestResuts == MessageBoxResults.Cancel || purgeTestResuts == MessageBoxResults.No)
                    {
                        purgeConfigured = false;
                    }

                    // Only an explicit Yes keeps the purge; this assignment decides it, whatever
                    // the line above set.
                    purgeConfigured = purgeTestResuts == MessageBoxResults.Yes;
                }
            }
            // Exactly one command is written: the purge when it is still configured, otherwise the
            // well test start, sent as boolean true rather than 1.
            if (purgeConfigured)
            {
                object value = 1;
                StatusCode purgeStatus = Device.Write("StartPurge", value);
                if (!StatusCode.IsGood(purgeStatus))
                {
                    log.Error("Fail to Perform - Start Stop Well Test Operation");
                    return false;
                }
            }
            else
            {
                StatusCode sampleOrSpotTestStatus = Device.Write("StartWellTest", true);
                if (!StatusCode.IsGood(sampleOrSpotTestStatus))
                {
                    log.Error("Fail to Perform - Start Stop Well Test Operation");
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Returns 0 when selecting the well configuration fails, so the well is then treated as
        /// having no purge configured.
        /// </summary>
        private int GetPurgeTime(int wellNo)
        {
            int purgeTime = 0;

            if (StatusCode.IsGood(Device.Write("WellCfgIndex", wellNo)))
            {
                purgeTime = Device.ReadValue<int>("PurgeTimeForSeparator");
            }

            return purgeTime;
        }



        /// <summary>
        /// Records the entry only when both widget items have values and the well name is
        /// non-empty; otherwise the dictionary is left unchanged.
        /// </summary>
        public void SetWellTestData()
        {
            EnumDataItem wellTestNo = _DeviceWidget.GetItem("WellTestIndex") as EnumDataItem;
            wellName = Device.ReadValue<string>("WellName_Str16");
            EnumDataItem powerOutageLogIndex = _DeviceWidget.GetItem("PowerOutageLogIndex") as EnumDataItem;

            if (wellTestNo != null &&
                wellTestNo.Value != null &&
                !string.IsNullOrEmpty(wellName) &&
                powerOutageLogIndex != null &&
                powerOutageLogIndex.Value != null
                )
            {
                // An entry already present for the power outage log index is replaced.
                wellTestData[Convert.ToInt32(powerOutageLogIndex.Value)] = new Tuple<int, string>(Convert.ToInt32(wellTestNo.Value), wellName);
            }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy, so callers see later updates and can change it.
        /// </summary>
        public Dictionary<int, Tuple<int, string>> GetWellTestDataCollection()
        {
            return wellTestData;
        }
        #endregion
    }
}
