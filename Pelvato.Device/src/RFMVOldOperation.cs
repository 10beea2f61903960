/*
 * Three operations that open stored verification reports. Two of them open a modal
 * RFMVReportViewer for a date taken from OperationDefinition.Value, one in OldReport mode and one
 * in LatestReport mode, and delete the viewer's image file once the window closes. The third
 * builds a table of this device's past runs and hands it to the PreviewPreviousReport control.
 * Each Execute returns true when it runs to the end.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Core.Configuration;
using ProLink.DeviceUI;
using System;
using System.IO;
using System.Windows;
using NLog;

namespace Pelvato.Device
{
    public class RFMVOldOperation : OperationBase
    {
        public RFMVOldOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // OperationDefinition.Value must be convertible to a date; a bad value throws here.
            RFMVReportViewer viewer = new RFMVReportViewer("OldReport", Convert.ToDateTime(OperationDefinition.Value));
            viewer.Context = base._DeviceWidget.Context;
            viewer.DeviceWidget = base._DeviceWidget;
            viewer.Initialize();
            viewer.ShowDialog();
            // The report image is deleted after closing; a failure is only logged, so the
            // operation still returns true.
            try
            {
                File.Delete(viewer.ImagePath);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            return true;
        }

        /// <summary>
        /// A single logger shared by all instances of this class, used only when the image file
        /// can't be deleted.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }

    public class RFMVListOldReportOperation : OperationBase
    {
        public RFMVListOldReportOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            RFMeterVerificationContext rfMeterVerificationBase = new RFMeterVerificationContext();
            System.Data.DataTable ProviderData;
            // The table starts empty; columns added by name alone are typed as string. The table
            // GetData returns replaces this one, so the control receives whatever comes back.
            ProviderData = new System.Data.DataTable();
            ProviderData.Columns.Add("Datetime");
            ProviderData.Columns.Add("TestName");
            ProviderData.Columns.Add("Result");
            // Fills Datetime, TestName and Result rows for this device, chosen by model, HART ID
            // and sensor serial number.
            ProviderData = rfMeterVerificationBase.GetData(ProviderData, ((ProLink.Core.Device)Device).Identity.DeviceModel, base.Device.CPHartDeviceID.ToString(), base.Device.SensorSerialNumber.ToString());

            IProLinkControl control = _DeviceWidget.GetControl("PreviewPreviousReport");
            // Without a PreviewPreviousReport control the table is built but not shown. When the
            // control is present, it must be a KDVPreviousReportDataTable.
            if (control != null)
            {
                (control as KDVPreviousReportDataTable).Settable(ProviderData);
            }
            return true;
        }
    }

    public class PreviewPreviousReportOperation : OperationBase
    {
        public PreviewPreviousReportOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration)
        {
        }

        public override bool Execute()
        {
            // The same flow as RFMVOldOperation, except that the viewer opens in LatestReport
            // mode. The date conversion throws on a value that is not a date.
            RFMVReportViewer viewer = new RFMVReportViewer("LatestReport", Convert.ToDateTime(OperationDefinition.Value));
            viewer.Context = base._DeviceWidget.Context;
            viewer.DeviceWidget = base._DeviceWidget;
            viewer.Initialize();
            viewer.ShowDialog();

            // A failed delete is logged and does not change the result.
            try
            {
                File.Delete(viewer.ImagePath);
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            return true;
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
