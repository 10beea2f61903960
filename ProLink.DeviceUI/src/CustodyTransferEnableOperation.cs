/*
 * Turns the custody transfer security switch on or off depending on the operation definition's
 * name. Enabling writes a fixed code to "CustodyTransferSecuritySwitch" and disabling writes zero.
 * The outcome is shown in the widget's "CustodyTransferStatus" text block when that control
 * exists. Execute returns true only when the write's status code is good; an unrecognised name, a
 * failed write or an exception all give false.
 */
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Structure and class for enabling/disabling Custody Transfer via Operations
    /// </summary>
    public class CustodyTransferEnableOperation : OperationBase, IOperation, IDisposable
    {
        #region constructor and declarations

        /// <summary>
        /// Logger for CustodyTransferEnableOperation
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Constructor of CustodyTransferEnableOperation
        /// </summary>
        /// <param name="deviceDataConfiguration"></param>
        public CustodyTransferEnableOperation(IDeviceWidget deviceDataConfiguration) : base(deviceDataConfiguration) { }
        #endregion

        /// <summary>
        /// Execute function
        /// </summary>
        public override bool Execute()
        {
            // The status control is optional: if it is missing or is not a ProLinkStaticTextBlock,
            // txt stays null and every label update is skipped, but the write still happens.
            IProLinkControl proLinkControl = _DeviceWidget.GetControl("CustodyTransferStatus");
            try
            {
                ProLinkStaticTextBlock txt = null;
                if (null != proLinkControl)
                {
                    txt = proLinkControl as ProLinkStaticTextBlock;
                }
                // The names are compared exactly and case-sensitively; any other name passes both
                // branches and reaches the final return false.
                if (this.OperationDefinition.Name == "EnableSoftwareSecurity")
                {
                    // Success is decided by StatusCode.IsGood on the write's returned status; the
                    // switch is not read back.
                    if (StatusCode.IsGood(Device.Write("CustodyTransferSecuritySwitch", 7070)))
                    {
                        if (null != txt)
                        {
                            txt.SetLabelText(Device.Context.ResourceProvider.GetString("EnableCompleted"));
                        }
                        return true;
                    }
                    if (null != txt)
                    {
                        txt.SetLabelText(Device.Context.ResourceProvider.GetString("EnableFailed"));
                    }

                    return false;

                }
                // Mirrors the enable branch, writing zero and showing the disable texts instead.
                if (this.OperationDefinition.Name == "DisableSoftwareSecurity")
                {
                    if (StatusCode.IsGood(Device.Write("CustodyTransferSecuritySwitch", 0)))
                    {
                        if (null != txt)
                        {
                            txt.SetLabelText(Device.Context.ResourceProvider.GetString("DisableCompleted"));
                        }
                        return true;
                    }
                    else
                    {
                        if (null != txt)
                        {
                            txt.SetLabelText(Device.Context.ResourceProvider.GetString("DisableFailed"));
                        }
                    }

                    return false;
                }

            }
            catch (Exception exception)
            {
                // Exceptions from the write, the resource lookup or the label update are logged
                // here and end in a false result.
                log.Error("ExternalCompensationConfigurationOperation.cs :: CustodyTransferEnableOperation : Execute() " + exception);
            }
            return false;
        }

    }
}
