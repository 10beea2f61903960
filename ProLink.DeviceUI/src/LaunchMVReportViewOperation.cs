/*
 * Defines a sequence operation whose Execute performs no work and always reports false to its
 * caller.
 */
using System;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    public class LaunchMVReportViewOperation : SequenceOperationBase, IOperation, IDisposable
    {
        #region -   Constructors   -

        public LaunchMVReportViewOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion



        #region -   Public Operations   -
        public override bool Execute()
        {
            return false;
        }

        #endregion
    }
}
