#region Using
using System;
using ProLink.Core.Util;
#endregion

namespace ProLink.Core
{
    /// <summary>
    /// Contains diagnostics associated with a StatusCode. 
    /// </summary>
    public class DiagnosticInfo : IFormattable
    {
        /// <summary>
        /// Every constructor assigns a new Guid, so each instance gets its own identifier.
        /// </summary>
        private Guid UID { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public DiagnosticInfo()
        {
            UID = Guid.NewGuid();
            // Only the parameterless constructor sets StatusCode to Good. The others take the code
            // passed in.
            StatusCode = StatusCode.Good;
        }

        /// <summary>
        /// Constructor with statusCode and namespaceUri
        /// </summary>
        /// <param name="statusCode">current status code</param>
        public DiagnosticInfo(StatusCode statusCode, int nameSpaceUri, int symbolicId)
        {
            StatusCode = statusCode;
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statuscode, namepsaceUri and additional info
        /// </summary>
        /// <param name="statusCode">current status code</param>
        /// <param name="addtionalInfo">vendor specific string representation of the code</param>
        public DiagnosticInfo(StatusCode statusCode, int nameSpaceUri, int symbolicId, string addtionalInfo)
        {
            AdditionalInfo = addtionalInfo;
            StatusCode = statusCode;
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statusCode and namespaceUri
        /// </summary>
        /// <param name="statusCode">current status code</param>
        public DiagnosticInfo(int statusCode, int nameSpaceUri, int symbolicId)
        {
            // The int is cast to uint, so negative values wrap around. For example -1 becomes
            // 0xFFFFFFFF.
            StatusCode = new StatusCode((uint)statusCode);
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statuscode, namepsaceUri and additional info
        /// </summary>
        /// <param name="statusCode">current status code</param>
        /// <param name="addtionalInfo">vendor specific string representation of the code</param>
        public DiagnosticInfo(int statusCode, int nameSpaceUri, int symbolicId, string addtionalInfo)
        {
            StatusCode = new StatusCode((uint)statusCode);
            NamespaceUri = nameSpaceUri;
            SymbolicId = symbolicId;
            AdditionalInfo = addtionalInfo;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statusCode
        /// </summary>
        /// <param name="statusCode">current status code</param>
        public DiagnosticInfo(StatusCode statusCode)
        {
            StatusCode = statusCode;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statusCode
        /// </summary>
        /// <param name="statusCode">current status code</param>
        public DiagnosticInfo(int statusCode)
        {
            StatusCode = new StatusCode((uint)statusCode);
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statuscode, and additional info
        /// </summary>
        /// <param name="statusCode">current status code</param>        
        /// <param name="additionalInfo">vendor specific string representation of the code</param>
        public DiagnosticInfo(StatusCode statusCode, string additionalInfo)
        {
            StatusCode = statusCode;
            AdditionalInfo = additionalInfo;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Constructor with statuscode,  additional info
        /// </summary>
        /// <param name="statusCode">current status code</param>        
        /// <param name="additionalInfo">vendor specific string representation of the code</param>
        public DiagnosticInfo(int statusCode, string additionalInfo)
        {
            StatusCode = new StatusCode((uint)statusCode);
            AdditionalInfo = additionalInfo;
            UID = Guid.NewGuid();
        }

        /// <summary>
        /// Gets or sets the property string associated with the diagnostic info.
        /// </summary>
        /// <value>The property string.</value>
        public string PropertyString
        {
            get;
            set;
        }

        /// <summary>
        /// Get additional info.
        /// </summary>
        /// <value>The additional code.</value>
        public string AdditionalInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Get inner DiagnosticInfo
        /// </summary>
        /// <value>The inner diagnostic info.</value>
        public DiagnosticInfo InnerDiagnosticInfo
        {
            get;
            set;
        }

        /// <summary>
        /// Get status code.
        /// </summary>
        /// <value>The status code.</value>
        public StatusCode StatusCode
        {
            get;
            set;
        }

        /// <summary>
        /// Get namespace URI.
        /// </summary>
        /// <value>The namespace URI.</value>
        public int NamespaceUri
        {
            get;
            set;
        }

        /// <summary>
        /// Get Namespace specific Symbolic ID.
        /// </summary>
        /// <value>The symbolic id.</value>
        public int SymbolicId
        {
            get;
            set;
        }

        /// <summary>
        /// Get Localized text.
        /// </summary>
        /// <value>The localized text.</value>
        public int LocalizedText
        {
            get;
            set;
        }

        /// <summary>
        /// Kept as object so that any field value can be attached. Callers must cast it when
        /// reading.
        /// </summary>
        private object _Data;

        /// <summary>
        /// Get the underling field data.
        /// </summary>
        /// <value>The data.</value>
        public object Data
        {
            get { return _Data; }
            set { _Data = value; }
        }

        #region IFormattable Members

        /// <summary>
        /// Return string value of this instance.
        /// </summary>
        /// <param name="format">string format</param>
        /// <param name="formatProvider">format provider</param>
        /// <returns>
        /// String value ot this instance
        /// </returns>
        /// <exception cref="FormatException">When format string not supported.</exception>
        /// <exception cref="ArgumentNullException" />  
        /// <exception cref="ArgumentException" />
        public String ToString(String format, IFormatProvider formatProvider)
        {
            // A null or empty format is treated as the general format "G". Any other format
            // throws FormatException.
            if (String.IsNullOrEmpty(format))
                format = "G";
            if (format != "G" && format != "g")
                throw new FormatException("Invalid format string");

            // Output is "AdditionalInfo:InnerDiagnosticInfo". A null inner info shows as empty
            // text.
            return String.Format("{0}:{1}", AdditionalInfo, InnerDiagnosticInfo);
        }

        #endregion
    }
}
