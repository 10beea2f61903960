// Stand-in for Microsoft.Reporting.WinForms (ReportViewer, LocalReport and their parameter and data source types), written for this program: it keeps what a report is given and renders nothing.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Text;
using System.Windows.Forms;

namespace Microsoft.Reporting.WinForms
{
    public enum ZoomMode { FullPage, PageWidth, Percent }

    public enum PageCountMode { Estimate, Actual }

    public enum Severity { Warning, Error }

    public delegate Stream CreateStreamCallback(string name, string extension, Encoding encoding, string mimeType, bool willSeek);

    public delegate void RenderingCompleteEventHandler(object sender, RenderingCompleteEventArgs e);

    public class RenderingCompleteEventArgs : EventArgs
    {
        public RenderingCompleteEventArgs(Warning[] warnings, Exception exception)
        {
            Warnings = warnings;
            Exception = exception;
        }

        public Warning[] Warnings { get; }
        public Exception Exception { get; }
    }

    /// <summary>A message from processing or rendering a report.</summary>
    public sealed class Warning
    {
        public Warning(string code, string message, string objectName, Severity severity)
        {
            Code = code;
            Message = message;
            ObjectName = objectName;
            Severity = severity;
        }

        public string Code { get; }
        public string Message { get; }
        public string ObjectName { get; }
        public Severity Severity { get; }
    }

    /// <summary>A named report parameter and its values.</summary>
    public class ReportParameter
    {
        public ReportParameter() { }

        public ReportParameter(string name) : this(name, new string[0]) { }

        public ReportParameter(string name, string value) : this(name, new[] { value }) { }

        public ReportParameter(string name, string value, bool visible) : this(name, new[] { value })
        {
            Visible = visible;
        }

        public ReportParameter(string name, string[] values)
        {
            Name = name;
            Values.AddRange(values);
        }

        public string Name { get; set; }
        public List<string> Values { get; } = new List<string>();
        public bool Visible { get; set; } = true;
    }

    /// <summary>A named data set for the report (a DataTable, a list of objects, ...).</summary>
    public class ReportDataSource
    {
        public ReportDataSource() { }

        public ReportDataSource(string name) : this(name, null) { }

        public ReportDataSource(string name, object dataSourceValue)
        {
            Name = name;
            Value = dataSourceValue;
        }

        public string Name { get; set; }
        public object Value { get; set; }
    }

    public class ReportDataSourceCollection : Collection<ReportDataSource> { }

    /// <summary>An output format of the renderer.</summary>
    public sealed class RenderingExtension
    {
        private bool m_isVisible;

        internal RenderingExtension(string name, string localizedName, bool visible)
        {
            Name = name;
            LocalizedName = localizedName;
            m_isVisible = visible;
        }

        public string Name { get; }
        public string LocalizedName { get; }
        public bool Visible => m_isVisible;
    }

    /// <summary>A report processed on this machine: its definition, data sources and parameters.</summary>
    public class LocalReport
    {
        private readonly Dictionary<string, ReportParameter> _Parameters = new Dictionary<string, ReportParameter>();

        public string ReportPath { get; set; }
        public string ReportEmbeddedResource { get; set; }
        public bool EnableExternalImages { get; set; }
        public ReportDataSourceCollection DataSources { get; } = new ReportDataSourceCollection();

        public void SetParameters(ReportParameter parameter)
        {
            _Parameters[parameter.Name] = parameter;
        }

        public void SetParameters(IEnumerable<ReportParameter> parameters)
        {
            foreach (var parameter in parameters)
                SetParameters(parameter);
        }

        /// <summary>The formats this renderer offers: the stand-in renders nothing, so none.</summary>
        public RenderingExtension[] ListRenderingExtensions() => new RenderingExtension[0];

        public byte[] Render(string format, string deviceInfo, out string mimeType, out string encoding, out string fileNameExtension, out string[] streams, out Warning[] warnings)
        {
            throw new NotSupportedException("The ReportViewer stand-in renders no reports (format " + format + ").");
        }

        public void Render(string format, string deviceInfo, CreateStreamCallback createStream, out Warning[] warnings)
        {
            throw new NotSupportedException("The ReportViewer stand-in renders no reports (format " + format + ").");
        }

        /// <summary>Frees the report's processing domain; the stand-in has none.</summary>
        public void ReleaseSandboxAppDomain() { }
    }

    /// <summary>The report viewer control; it shows no report.</summary>
    public class ReportViewer : UserControl
    {
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public LocalReport LocalReport { get; private set; } = new LocalReport();

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ZoomMode ZoomMode { get; set; } = ZoomMode.Percent;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public PageCountMode PageCountMode { get; set; } = PageCountMode.Estimate;

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool ShowFindControls { get; set; } = true;

        /// <summary>Raised when a report has been rendered; the stand-in renders none.</summary>
        public event RenderingCompleteEventHandler RenderingComplete;

        /// <summary>Processes and shows the report; the stand-in shows nothing.</summary>
        public void RefreshReport() { }

        /// <summary>Drops the report and its settings.</summary>
        public void Reset()
        {
            LocalReport = new LocalReport();
        }

        /// <summary>Shows the print dialog; with nothing rendered there is nothing to print.</summary>
        public DialogResult PrintDialog() => DialogResult.Cancel;
    }
}
