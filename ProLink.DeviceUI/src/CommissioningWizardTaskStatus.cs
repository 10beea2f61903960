/*
 * Holds a status string for each of seven commissioning tasks, each starting as NotStarted, with
 * one setter and one getter per task. The strings are not validated, so any value, null included,
 * is stored and returned as given. Each instance keeps its own set of statuses.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    public class CommissioningWizardTaskStatus
    {
        /// <summary>
        /// Task1Status is also a public field, so it can be read or written directly; tasks 2 to 7
        /// can be reached only through their methods.
        /// </summary>
        public string Task1Status = "NotStarted";
        string Task2Status = "NotStarted";
        string Task3Status = "NotStarted";
        string Task4Status = "NotStarted";
        string Task5Status = "NotStarted";
        string Task6Status = "NotStarted";
        string Task7Status = "NotStarted";

        /// <summary>
        /// Each setter simply overwrites the stored status, so a later call replaces the earlier
        /// one.
        /// </summary>
        public void SetTask1Status(string status)
        {
            Task1Status = status;
        }
        public string GetTask1Status()
        {
            return Task1Status;
        }
        public void SetTask2Status(string status)
        {
            Task2Status = status;
        }
        public string GetTask2Status()
        {
            return Task2Status;
        }
        public void SetTask3Status(string status)
        {
            Task3Status = status;
        }
        public string GetTask3Status()
        {
            return Task3Status;
        }
        public void SetTask4Status(string status)
        {
            Task4Status = status;
        }
        public string GetTask4Status()
        {
            return Task4Status;
        }
        public void SetTask5Status(string status)
        {
            Task5Status = status;
        }
        public string GetTask5Status()
        {
            return Task5Status;
        }
        public void SetTask6Status(string status)
        {
            Task6Status = status;
        }
        public string GetTask6Status()
        {
            return Task6Status;
        }
        public void SetTask7Status(string status)
        {
            Task7Status = status;
        }
        public string GetTask7Status()
        {
            return Task7Status;
        }
    }
}
