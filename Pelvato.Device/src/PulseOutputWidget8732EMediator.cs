/*
 * Enables or disables the pulse width items from the pulse output mode, and scales the pulse width
 * before it is written. A mode of 1 disables both pulse width items and any other value enables
 * them. This rule runs after a read, on device changes to the mode and on user changes to the
 * mode. Before a write, a pulse width whose definition uses the SignalProcessingFactor formatter
 * is replaced by GetConvertedValue, which scales the widget's current item by software revision.
 */
using NLog;
using ProLink.Core.Client;
using ProLink.Controls;
using System;
using ProLink.Core;

namespace Pelvato.Device
{
    public class PulseOutputWidget8732EMediator : ProLink.DeviceUI.WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator, IDisposable
    {
        public PulseOutputWidget8732EMediator(string name, ProLink.Core.Client.IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
       
        /// <summary>
        /// For Configure_IOWidget screen .Get the values from Device during Reading
        /// </summary>
        /// <param name="source"></param>
        /// <param name="eventArgs"></param>
        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            var item = _DeviceWidget.GetItem("po_mode");
            // With no mode item or no mode value, the enable state left by the base handler
            // stands.
            if (item == null)
            {
                return;
            }

            if (item.Value == null)
            {
                return;
            }

            // Mode 1 disables both pulse width items; for example, mode 0 or 2 enables them.
            if ((item.Value != null && Convert.ToInt16(item.Value) == 1) && item.Value != null)
            {
               
                _DeviceWidget.DisableItem("pulse_width_value");
                _DeviceWidget.DisableItem("pulse_width_value_Modbus");
            }
            else
            {
               
                _DeviceWidget.EnableItem("pulse_width_value");
                _DeviceWidget.EnableItem("pulse_width_value_Modbus");
            }
        }

        /// <summary>
        /// To Verify whether the Scaled Output mode is enabled or not
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "po_mode")
            {
                var item = _DeviceWidget.GetItem("po_mode");
                if (item == null || item.Value == null)
                {
                    return;
                }

                // Both branches call SetButtonState with false. That argument is not read there,
                // so a device change of mode always sends the same button flags.
                if (eventArgs.Item.Name == "po_mode" && Convert.ToByte(item.Value) == 1)
                {
                    
                    _DeviceWidget.DisableItem("pulse_width_value");
                    _DeviceWidget.DisableItem("pulse_width_value_Modbus");
                    SetButtonState(false);
                }
                else
                {
                    _DeviceWidget.EnableItem("pulse_width_value");
                    _DeviceWidget.EnableItem("pulse_width_value_Modbus");
                    SetButtonState(false);
                }
            }
        }

        
        public void SetButtonState(bool value)
        {
            // The wizard is looked up by name on each call and skipped if it is missing or not a
            // WizardWidget. The flags (false, false, true) are sent whatever the argument.
            var iDevice = Device.Context.GetWidget("Task2ConfigureIOWizard_Modbus");
            if (iDevice != null)
            {
                var widget = iDevice.Widget as WizardWidget;
                if (widget != null)
                {
                    widget.SetButtonState(false, false, true);
                }
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);

            // This method converts only pulse_width_value. The new value is computed from the
            // widget's item of the same name, not from the collection entry.
            if (eventArgs.ItemValueCollection.Contains("pulse_width_value"))
            {
                var identifier = eventArgs.ItemValueCollection["pulse_width_value"];
               var item = _DeviceWidget.GetItem(identifier.Name);
               if (item != null && item.Definition != null)
               {
                   if (item.Definition.Formatter == "SignalProcessingFactor")
                   {
                       identifier.Value = GetConvertedValue("pulse_width_value");
                   }
               }
            }
        }

        public override void UserValueChanged(object sender, ProLink.Core.Client.DataItemEventArgs eventArgs)
        {
            // Base class will do standard processing from XML tags, such as enable/disable and show/hide of widgets.
            base.UserValueChanged(sender, eventArgs);

            if (eventArgs.Item.Name == "po_mode")
            {
                var item = _DeviceWidget.GetItem("po_mode");
                if (item == null || item.Value == null)
                {
                    return;
                }
                // This is the same rule as after a read. Unlike the device-change path, the wizard
                // buttons are left as they are.
                if (Convert.ToByte(item.Value) == 1)
                {
                   
                    _DeviceWidget.DisableItem("pulse_width_value");
                    _DeviceWidget.DisableItem("pulse_width_value_Modbus");
                }
                else
                {
                   
                    _DeviceWidget.EnableItem("pulse_width_value");
                    _DeviceWidget.EnableItem("pulse_width_value_Modbus");
                }
            }
        }
        /// <summary>
        /// Shared by all instances of the class and used here to record conversion failures.
        /// </summary>
        private static readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Returns the item's value as a short, scaled by 0.1 for software revision 104 and above
        /// and by 10 below it, with the fraction cut off by the cast. Example: 25 gives 2 at
        /// revision 104 and 250 at revision 103. Any exception, such as a missing item or a value
        /// that cannot be converted, is logged and 0 is returned, so 0 also results from failure.
        /// </summary>
        public short GetConvertedValue(string ItemName)
        {
            try
            {
               
                short shotValue = 0;
                var item = _DeviceWidget.GetItem(ItemName);
                if (Device.Identity.SoftwareRevision >= 104) // this is to check the software revision of Device
                {
                    shotValue = (short)(Convert.ToSingle(item.Value) * 0.1f);
                }
                else
                {
                    shotValue = (short)(Convert.ToSingle(item.Value) * 10.0f);
                }

                return shotValue;
            }
            catch (Exception exc)
            {
                //Methods to handle all other exceptions
                log.Error(" Error while executing Event notification's Methods", exc);
            }

            return 0;
        }
   }
}
