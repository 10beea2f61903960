using System;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    /// <summary>
    /// Description of LockUnlockRead.
    /// </summary>
    internal class LockUnlockRead
    : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region constructors and destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="LockUnlockRead" /> class.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="dataConfiguration">The data configuration.</param>
        /// <param name="widgetDefinition">The widget definition.</param>
        public LockUnlockRead(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region public fields
        #endregion

        #region protected inherited methods and fields
        #endregion

        #region private fields
        #endregion

        #region constants
        #endregion

        #region properties

        #endregion

        #region public methods

        /// <summary>
        /// Handles the AfterReadItems event.
        /// </summary>
        /// <param name="source">The source of the event.</param>
        /// <param name="eventArgs">The <see cref="ProLink.Core.Client.ResultValueItemsEventArgs"/> instance containing the event data.</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            LockUnlockCheck();
        }

        /// <summary>
        /// Remote device clicking for either read or write.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            LockUnlockCheck();
        }

        /// <summary>
        /// Read Lock status
        /// </summary>
        public void LockUnlockCheck()
        {
            var lockstatus = Device.ReadValue<int>("Lock_UnlockDevice");
            // Any non-zero lock value shows status 3; only 0 shows status 0.
            if (lockstatus != 0)
            {
                _DeviceWidget.SetValue("Lock_UnlockDeviceStatus", 3);
            }
            else
            {
                _DeviceWidget.SetValue("Lock_UnlockDeviceStatus", 0);
            }
            // The status is set by the program, not the user, so its hot flag is cleared so the
            // value is not treated as a pending user edit.
            _DeviceWidget.ClearHotItem("Lock_UnlockDeviceStatus");
        }
        #endregion
    }
}
