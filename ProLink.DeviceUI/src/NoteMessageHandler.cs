/*
 * Shows a note when a sensor serial number or final assembly number is larger than 24 bits,
 * quoting the low 24 bits of the value. The check runs after subscribing and on every device value
 * change, before the base class handler. Both numbers write to one shared SerialNumberNote text
 * control. Because the FinalAssemblyNumber check runs second, its result decides whether the note
 * ends up shown or hidden.
 */
namespace ProLink.DeviceUI
{
    using System;
    using ProLink.Core;
    using ProLink.Core.Configuration;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.Controls;

    public class NoteMessageHandler : WidgetMediatorBase, IWidgetMediator
    {
        public NoteMessageHandler(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {            
         base.InitializeSubscription();
      }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            this.SerialNumberNoteMessage("SensorSerialNumber");
            this.SerialNumberNoteMessage("FinalAssemblyNumber");           
            base.AfterSubscribe(sender, eventArgs);
        }      

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
             this.SerialNumberNoteMessage("SensorSerialNumber");
            this.SerialNumberNoteMessage("FinalAssemblyNumber");
            base.DeviceValueChanged(sender, eventArgs);
        }

        /// <summary>
        /// Keeps only the low 24 bits, so 16777221 (0x1000005) becomes "5".
        /// </summary>
        private string GetConvert24BitNum(uint number)
        {
            return (number & 0xFFFFFF).ToString();
        }

        private bool SerialNumberNoteMessage(string name)
        {
            // Values above 0xFFFFFF (16777215) trigger the note; the upper limit of 0xFFFFFFFF
            // holds for any uint.
            int SerialNumberValue = 0xFFFFFF;
            uint BigSerialNumberValue = 0xFFFFFFFF;            
         
            DataItem item = _DeviceWidget.GetItem(name);
            ProLinkStaticTextBlock txt = _DeviceWidget.GetControl("SerialNumberNote") as ProLinkStaticTextBlock;

            // If either the item or the note control is absent, nothing changes; every path
            // through this method returns true.
            if (item == null || txt == null)
                return true;

            uint value = Convert.ToUInt32(item.Value);
            if ((value > SerialNumberValue) && value <= BigSerialNumberValue)
            {
                // Exempt case: device type code 70 and the sensor serial item, with either
                // revision below 408 over Modbus or revision below 40 in simulation or offline
                // mode. Exempt values fall through and the note is hidden.
                if (!(Device.Identity.DeviceTypeCode == 70 && 
                        (
                         (Convert.ToInt16(Device.Identity.SoftwareRevision) < 408 && Device.IsFeatureEnabled("IsModbus"))
                         ||
                         (Convert.ToInt16(Device.Identity.SoftwareRevision) < 40 && Device.IsFeatureSetMatch("IsSimulation Or IsOffline")))
                         &&
                         item.Name == "SensorSerialNumber"
                         ))

                {
                    // For 16777221 this gives the resource text followed by " 5.".
                    txt.SetLabelText(_DeviceWidget.ResourceProvider.GetString("SerialNumberNote") + " " + GetConvert24BitNum(value) + ".");
                    _DeviceWidget.ShowControl(txt);
                    return true;
                }
            }
            _DeviceWidget.HideControl(txt);
            return true;  
        }

    }
}
