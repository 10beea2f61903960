/*
 * Lets the user choose a .pdf destination, then renders the report held in the inherited _Report
 * as a PDF and writes its bytes to that path. Call PrepareToOutput before Output: Output renders
 * in every case but writes only when a path was chosen. Cleanup then releases the local report's
 * sandbox AppDomain. Errors raised while rendering or writing are shown in a message box and are
 * not rethrown.
 */
namespace ProLink.Controls
{
    using Microsoft.Reporting.WinForms;
    using ProLink.Core;
    using ProLink.MessageBox;
    using Gigasoft.ProEssentials.Enums;
    using System;
    using System.Windows.Forms;
    using System.IO;

    public class DeviceReportPDF : DeviceReportBase, IDeviceReport
    {
        /// <summary>
        /// Set by PrepareToOutput; an empty string means the dialog was cancelled.
        /// </summary>
        private string _FilePath;

        public void Process()
        {
        }

        public bool PrepareToOutput()
        {
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.DefaultExt = "pdf";
            dialog.Filter = "Pdf file (*.pdf)|*.pdf";
            dialog.AddExtension = true;
            dialog.RestoreDirectory = true;
            dialog.Title = "Save As";
            dialog.FileName = "Transmitter Configuration Report";
            dialog = (SaveFileDialog)ProLinkSettings.CreateOrSaveDialogPath(dialog, "DeviceReportPDF", null);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                this._FilePath = dialog.FileName;
                ProLinkSettings.DialogPathUpdate("DeviceReportPDF", dialog.FileName.ToString());
            }
            else
            {
                this._FilePath = "";
            }
            dialog.Dispose();
            // True only when the user confirmed a file name.
            return (!string.IsNullOrEmpty(this._FilePath) ? true : false);
        }

        public void Output()
        {
            try
            {
                // Builds the report into base._Report; it must exist before LocalReport can be
                // rendered.
                this.GenerateReport(true, false);
                base._Report.RefreshReport();
                string[] streamids;
                string mimeType;
                string encoding;
                string filenameExtension;
                Microsoft.Reporting.WinForms.Warning[] warnings;
                // With the "PDF" format and null device info, the whole document comes back as one
                // byte array, and the out values are not read.
                byte[] pdfBytes = base._Report.LocalReport.Render("PDF", null, out mimeType, out encoding, out filenameExtension, out streamids, out warnings);

                if (!string.IsNullOrEmpty(this._FilePath))
                {
                    // FileMode.Create replaces any existing file at the chosen path.
                    FileStream stream = new FileStream(this._FilePath, System.IO.FileMode.Create);
                    stream.Write(pdfBytes, 0, pdfBytes.Length);
                    stream.Dispose();
                    stream.Close();
                }
            }
            catch (Exception ex)
            {
                // The exception message is shown to the user and Output returns normally.
                ProlinkMessageBox.Show(ex.Message);
            }
        }

        public void Cleanup()
        {
            // Lets Cleanup run even when no report was created.
            if (base._Report != null)
            {
                base._Report.LocalReport.ReleaseSandboxAppDomain();
            }
        }
    }
}
