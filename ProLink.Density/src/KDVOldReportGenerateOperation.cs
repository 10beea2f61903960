/*
 * Shows an earlier report in a modal viewer for the date held in the operation definition's value,
 * then deletes the image file named by the viewer's ImagePath. The viewer is built with the
 * "OldReport" string and that date, and it is given the widget's context and the widget before
 * Initialize and ShowDialog. A failed delete is logged and does not change the result.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.DeviceUI;
using System;
using System.IO;
using System.Windows;

namespace ProLink.Density
{
    internal class KDVOldReportGenerateOperation : OperationBase, IOperation, IDisposable
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #region Constructor/Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="KDVOldReportGenerateOperation" /> class
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device widget</param>
        public KDVOldReportGenerateOperation(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }
        #endregion

        /// <summary>
        /// Executes the command
        /// </summary>
        /// <returns>true if operation is executed successfully otherwise false</returns>
        public override bool Execute()
        {
            // Convert.ToDateTime throws if the definition value cannot be read as a date. This
            // line is outside the try below, so that exception is not caught here.
            KnownDensityVerificationReportViewer kdvOldReportViewer = new KnownDensityVerificationReportViewer("OldReport", Convert.ToDateTime(this.OperationDefinition.Value));
            kdvOldReportViewer.Context = this._DeviceWidget.Context;
            kdvOldReportViewer.DeviceWidget = this._DeviceWidget;
            kdvOldReportViewer.Initialize();
            kdvOldReportViewer.ShowDialog();
            try
            {
                // The delete follows ShowDialog, so it uses whatever ImagePath holds once the
                // dialog call has returned.
                File.Delete(kdvOldReportViewer.ImagePath);
            }
            catch (Exception ex)
            {
                log.Error("KnowDensityVerification.cs :: KDVOldReportGenerateOperation : Execute() - " + ex.Message);
            }
            // Returns true on every path, including when the delete failed.
            return true;
        }
    }
}
