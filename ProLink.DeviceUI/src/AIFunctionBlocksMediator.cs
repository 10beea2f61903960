/*
 * Enforces a single allowed value on the items FieldbusAILType0 to FieldbusAILType3. When the user
 * sets any of them to something other than 1, it shows a message, puts the user value back to 1
 * and clears that item's hot state. Reads pass straight through to the base mediator.
 */
using System;

using ProLink.Core.Client;
using ProLink.Infrastructure;
using ProLink.MessageBox;

namespace ProLink.DeviceUI
{
    class AIFunctionBlocksMediator : WidgetMediatorBase
    {
        public AIFunctionBlocksMediator(string name, IDeviceWidget dataConfiguration, Core.WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            string activityId = System.Convert.ToString(eventArgs.Item.Name);
            switch (activityId)
            {
                case "FieldbusAILType0":
                case "FieldbusAILType1":
                case "FieldbusAILType2":
                case "FieldbusAILType3":
                    // A value that converts to a 16-bit integer other than 1, such as 0 or 2, is
                    // rejected. The base handler has already run by this point, so the edit is
                    // overwritten afterwards rather than blocked.
                    if (System.Convert.ToInt16(eventArgs.Item.Value) != (Int16)1)
                    {
                        ProlinkMessageBox.Show(StringProvider.GetString("OnlyDirectCanwrittentothetransmitter"), StringProvider.GetString("ProLinkIII"),MessageBoxButtons.OK,System.Windows.MessageBoxImage.Asterisk);
                        _DeviceWidget.SetUserValue(activityId, (Int16)1);
                        _DeviceWidget.ClearHotItem(activityId);
                    }
                    break;
                default:
                    break;
            }

        }
    }

}
