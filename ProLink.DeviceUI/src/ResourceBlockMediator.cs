/*
 * Splits the 32-bit ResourceModeBlk value read from the device into four one-byte mode items on
 * the widget after each read.
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    internal class ResourceBlockMediator : WidgetMediatorBase
    {
        public ResourceBlockMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            :base(name, dataConfiguration, widgetDefinition)
        {
        }


        #region Mediator Event Handlers

        /// <summary>
        /// Runs after every read, not only after reads that include ResourceModeBlk, and skips the
        /// split while that item is marked hot. The value is written as hexadecimal text and cut
        /// into two-digit pieces, most significant first. For example, 0x01020304 gives the text
        /// "1020304", which is padded to "01020304", so NormalMode is 1, PermittedMode 2,
        /// ActualMode 3 and TargetMode 4.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            DataItem dataItem = _DeviceWidget.GetItem("ResourceModeBlk");

            if (!dataItem.IsHot)
            {
                UInt32 ResourceModeBlk = Device.ReadValue<UInt32>("ResourceModeBlk");
                string resource_mode_blk = Convert.ToString((long)ResourceModeBlk, 16);

                // Missing leading zeros are restored, so the substrings below always find eight
                // digits.
                if (resource_mode_blk.Length < 8)
                {
                    resource_mode_blk = resource_mode_blk.PadLeft(8, '0');
                }

                #region "NormalMode"
                byte NormalMode = Convert.ToByte(resource_mode_blk.Substring(0, 2), 16);
                _DeviceWidget.SetValue("NormalMode", (int)NormalMode);
                #endregion

                #region "PermittedMode"
                byte PermittedMode = Convert.ToByte(resource_mode_blk.Substring(2, 2), 16);
                _DeviceWidget.SetValue("PermittedMode", (int)PermittedMode);
                #endregion

                #region "ActualMode"
                byte ActualMode = Convert.ToByte(resource_mode_blk.Substring(4, 2), 16);
                _DeviceWidget.SetValue("ActualMode", (int)ActualMode);
                #endregion

                #region "TargetMode"
                byte TargetMode = Convert.ToByte(resource_mode_blk.Substring(6, 2), 16);
                _DeviceWidget.SetValue("TargetMode", (int)TargetMode);
                #endregion
            }
        }

        #endregion
    }
}
