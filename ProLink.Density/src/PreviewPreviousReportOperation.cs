using ProLink.Controls;
using ProLink.Core;
using ProLink.DeviceUI;
using System;

namespace ProLink.Density
{
    /// <summary>
    /// Does nothing and always returns true. The previous-report control handles the preview.
    /// </summary>
    internal class PreviewPreviousReportOperation : OperationBase, IOperation, IDisposable
    {
        #region Constructor/Destructor
        /// <summary>
        /// Initializes a new instance of the <see cref="PreviewPreviousReportOperation" /> class
        /// </summary>
        /// <param name="DeviceDataConfiguration">The device widget</param>
        public PreviewPreviousReportOperation(ProLink.Core.Client.IDeviceWidget DeviceDataConfiguration)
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
            return true;
        }
    }
}
