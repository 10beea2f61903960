/*
 * Helpers that count running processes with a fixed name through WMI, cap how many may run, and
 * report free space on the temp folder's drive.
 */
using System.IO;
using NLog;
using System;
using System.Management;

namespace ProLink.Core.Client
{
    public static class ProcessVizRestrictions
    {
        private static readonly Logger nLog = LogManager.GetCurrentClassLogger();
        
        public static Int32 InstanceCount()
        {
            int instances = 0;
            try
            {
                string process = "ProcessViz.exe";
                using (ManagementObjectSearcher searcher =
                    new ManagementObjectSearcher("SELECT * FROM Win32_Process WHERE Name = '" + process + "'"))
                {

                    // Counts every process with that exact name. Any WMI error is logged, and the
                    // count falls back to 0.
                    ManagementObjectCollection objCol = searcher.Get();
                    instances = objCol.Count;
                }

            }
            catch (Exception ex)
            {
                nLog.Error(String.Format("ProcessVizRestrictions :: InstanceCount() - Error while accesing the searcher with error: {0}", ex.Message));
            }
            return instances;
        }

        public static Boolean InstanceRestriction()
        {
            // True while fewer than 35 instances run. It is also true when counting failed, since
            // the count is then 0.
            return !(ProcessVizRestrictions.InstanceCount() >= 35);
        }

        public static long GetStorageInformation()
        {
            // Free space on the drive holding the temp path, in whole MiB with the remainder
            // dropped: 5,368,709,120 bytes gives 5120, and a drive that is not ready gives 0.
            string systemDrive = Path.GetPathRoot(Path.GetTempPath());
            DriveInfo sysDrive = new DriveInfo(systemDrive);

            if (!sysDrive.IsReady)
            {
                return 0;
            }
            //convert bytes to MB
            return (sysDrive.TotalFreeSpace / (1024 * 1024));
        }
    }
}
