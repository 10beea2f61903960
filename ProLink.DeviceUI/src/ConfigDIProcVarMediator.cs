/*
 * Keeps the polarity labels of two discrete inputs in step with the user's choice of active-high
 * or active-low. Reads add nothing beyond the base mediator, so the labels move only after a user
 * edit. Every handled edit hides one label of the pair and shows the other, so the screen shows
 * one polarity text per input.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator bound to a device widget. It finds controls by name through the inherited
    /// _DeviceWidget and holds no fields of its own.
    /// </summary>
    public class ConfigDIProcVarMediator : WidgetMediatorBase, IWidgetMediator
    {
        public ConfigDIProcVarMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        { }

        /// <summary>
        /// Only forwards to the base handler and sets no polarity labels here.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

        }

        /// <summary>
        /// Each block tests the item name, so one edit triggers at most one block, and edits with a
        /// null value are ignored. The two items for an input drive the same label pair in opposite
        /// senses: DI1ActiveHigh set to true shows DI1PolarityOn and hides DI1PolarityOff, while
        /// DI1ActiveLow set to true does the reverse.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            //***************Discrete Input 1:Active high***********************
            if (eventArgs.Item.Name == "DI1ActiveHigh" && eventArgs.Item.Value != null)
            {
                // Convert.ToBoolean accepts a bool or a string such as "True"; a value it cannot
                // convert throws before either label changes.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI1PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI1PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI1PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI1PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
            }
            //****************Discrete Input 1:Active low**********************
            if (eventArgs.Item.Name == "DI1ActiveLow" && eventArgs.Item.Value != null)
            {
                // Mirror of the active-high block: true here shows DI1PolarityOff, and false shows
                // DI1PolarityOn.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI1PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI1PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI1PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI1PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
            }

            //****************Discrete Input 2:Active high*********************
            if (eventArgs.Item.Name == "DI2ActiveHigh" && eventArgs.Item.Value != null)
            {
                // Same pattern as input 1, using the DI2 label pair.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI2PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI2PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI2PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI2PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
            }
            //****************Discrete Input 2:Active low**********************
            if (eventArgs.Item.Name == "DI2ActiveLow" && eventArgs.Item.Value != null)
            {
                // True shows DI2PolarityOff and hides DI2PolarityOn; false does the opposite.
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI2PolarityOff");
                    _DeviceWidget.ShowControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI2PolarityOn");
                    _DeviceWidget.HideControl(polarityLabel);
                }
                else
                {
                    IProLinkControl polarityLabel = _DeviceWidget.GetControl("DI2PolarityOff");
                    _DeviceWidget.HideControl(polarityLabel);
                    polarityLabel = _DeviceWidget.GetControl("DI2PolarityOn");
                    _DeviceWidget.ShowControl(polarityLabel);
                }
            }
        }
    }
}
