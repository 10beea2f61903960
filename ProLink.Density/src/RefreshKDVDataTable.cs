/*
 * Rebuilds the previous-report table for the connected device. It creates an empty table with
 * Datetime, TestName and Result columns, lets KDVDataContext.GetData fill it using model, HART
 * device ID and sensor serial number, and passes the result to the PreviewPreviousReport control.
 * Execute returns true on every path that finishes.
 */
using System.Linq;
using System.Linq.Expressions;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using NLog;
using ProLink.DataEntityLibrary;
using System.Data;

namespace ProLink.Density
{
    class RefreshKDVDataTable : OperationBase
    {

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DeviceDataConfiguration">configuration to base the configuration retieval from</param>
        public RefreshKDVDataTable(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            KDVDataContext datacontext = new KDVDataContext();
            DataTable table = new DataTable();
            table.Columns.Add("Datetime");
            table.Columns.Add("TestName");
            table.Columns.Add("Result");
            string DeviceID = Device.ReadValue<string>("700HartDevID_700");
            string SensorSerialNumber = Device.ReadValue<string>("SensorSerialNumber");
            // The table returned by GetData replaces the local one. The lookup does not include
            // the final assembly number.
            table = datacontext.GetData(table, Device.Identity.DeviceModel, DeviceID, SensorSerialNumber);
            IProLinkControl control = base._DeviceWidget.GetControl("PreviewPreviousReport");
            if (control != null)
            {
                (control as KDVPreviousReportDataTable).Settable(table);
            }
            return true;
        }
    }
}
