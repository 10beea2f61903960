/*
 * Adjusts a sensor information screen at run time, mostly for devices whose type code is 24. After
 * reads and on device value changes, it relabels the Modbus slave address control and the RTD
 * cable-length control from the current sensor index. It also shows invalid-sensor notes and a
 * calibration data link when the sensor model reads as Invalid. When the subscription is set up,
 * it may attach an extra sensor model enumeration, depending on the connection type and software
 * version. The sensor index comes from SensorIndexSP on service port, simulation or offline
 * connections and from SensorIndexRTU otherwise.
 */
using System;
using System.Text;

using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

using ProLink.Core.Configuration;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator class for 820 sensor info screen
    /// </summary>
    public class SensorInformationalParametersMediatorECP820 :
    WidgetMediatorBase
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SensorInformationalParametersMediatorECP820"/> class.
        /// </summary>
        /// <param name="name">The user friendly name of the mediator implementation.</param>
        /// <param name="dataConfiguration">The device data configuration.</param>
        /// <param name="widgetDefinition">The user interface definition.</param>
        public SensorInformationalParametersMediatorECP820(string name,
                                   IDeviceWidget dataConfiguration,
                                   WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Builds labels from the zero-based index held in the widget item. A value of 0 becomes 1,
        /// which gives the resource key Sensor1 and an RTD label made of the RTD text, 1, and the
        /// CableLength text. The labels stay unchanged unless both controls, the item and its value
        /// all exist, and an unparsable value is treated as 0.
        /// </summary>
        private void ChangeLabel_SensorModbusAddress()
        {
            string itemName = string.Empty;
            if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
            {
                itemName = "SensorIndexSP";
            }
            else
            {
                itemName = "SensorIndexRTU";
            }
            DataItem item = _DeviceWidget.GetItem(itemName);
            TextControl ctrlModbusslaveAddress = (TextControl)_DeviceWidget.GetControl("ModbusSlaveAddress");
            TextControl ctrlWireRTDResistance = (TextControl)_DeviceWidget.GetControl("WireRTDResistance");
            if (ctrlModbusslaveAddress != null && ctrlWireRTDResistance != null && item != null && item.Value != null)
            {
                int rstdValue = 0;
                int.TryParse(item.Value.ToString(), out rstdValue);
                rstdValue++;
                string strLabel = "Sensor" + rstdValue.ToString();
                ctrlWireRTDResistance.LabelText = _DeviceWidget.Context.Device.ResourceProvider.GetString("RTD") + " " + rstdValue.ToString() + " " + _DeviceWidget.Context.Device.ResourceProvider.GetString("CableLength"); 
                ctrlModbusslaveAddress.LabelText = _DeviceWidget.Context.Device.ResourceProvider.GetString(strLabel) + " " + _DeviceWidget.Context.Device.ResourceProvider.GetString("ModbusAddress");
            }
        }

        /// <summary>
        /// The label text of the Modbus control on the CW Config Sensor Info tab is set at run time
        /// based on whether RTD Index Register value is 0 or 1.
        /// </summary>
        private void ChangeLabel_SensorModbusAddressCW()
        {
            TextControl ctrlModbusslaveAddress = (TextControl)_DeviceWidget.GetControl("ModbusSlaveAddress");
            if (ctrlModbusslaveAddress != null)
            {
                string itemName = string.Empty;
                if (Device.IsFeatureEnabled("IsServicePort") || Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    itemName = "SensorIndexSP";
                }
                else
                {
                    itemName = "SensorIndexRTU";
                }

                // Unlike ChangeLabel_SensorModbusAddress, this reads the value from the device
                // rather than from the widget item. Only 0 gives Sensor1; every other value, not
                // just 1, gives Sensor2.
                if (Device.ReadValue<ushort>(itemName) == 0)
                {
                    ctrlModbusslaveAddress.LabelText = _DeviceWidget.Context.Device.ResourceProvider.GetString("Sensor1") + " " + _DeviceWidget.Context.Device.ResourceProvider.GetString("ModbusAddress");
                }
                else
                {
                    ctrlModbusslaveAddress.LabelText = _DeviceWidget.Context.Device.ResourceProvider.GetString("Sensor2") + " " + _DeviceWidget.Context.Device.ResourceProvider.GetString("ModbusAddress");
                }
            }
        }

        /// <summary>
        /// Runs after each read, once the base handler is done. When the device type is 24 and the
        /// screen is ConfigSensorInfoScreen, both relabel methods run, and the Modbus label left on
        /// screen is the one set by the second method.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            if (eventArgs != null && eventArgs.ItemValueResultCollection != null)
            {
                // 24: ECP 820
                if (Device.Identity.DeviceTypeCode == 24)
                {
                    ChangeLabel_SensorModbusAddress();
                }

                if (_DeviceWidget.Definition.Name == "ConfigSensorInfoScreen")
                {
                    ChangeLabel_SensorModbusAddressCW();
                }
            }
        }

        /// <summary>
        /// For type 24, the newer sensor model enumeration is attached to SensorType_Model in two
        /// cases: a Modbus or Modbus RTU connection with software version at least 151, or a
        /// simulation or offline connection with version at least 15. In any other case nothing is
        /// attached.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            // HHT supported ECP 820
            if (Device.Identity.DeviceTypeCode == 24)
            {
                ushort transmitterSoftwareVersionNumber = Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");

                EnumDataItem item = _DeviceWidget.GetItem("SensorType_Model") as EnumDataItem;
                EnumerationDefinition enumDef = Device.NDDADeviceConfiguration.GetEnumeration("LatestSensorModelLNGEnumeration");

                // 151: V1.51
                if (((transmitterSoftwareVersionNumber >= 151) && Device.IsFeatureSetMatch("IsModbus Or IsModbusRTU")) || (Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && (transmitterSoftwareVersionNumber >= 15)))
                {
                    // Nothing is attached if the item is not an EnumDataItem or the device
                    // configuration has no such enumeration.
                    if (item != null && enumDef != null)
                    {
                        item.AttachExtraEnumeration(enumDef);
                    }
                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            // Only a change to SensorIndexSP triggers relabeling here, and it does so for any
            // device type.
            if (eventArgs.Item.Name == "SensorIndexSP")
            {
                ChangeLabel_SensorModbusAddress();
            }

            if (Device.Identity.DeviceTypeCode == 24)
            {
                // The model string is compared exactly against Invalid padded with trailing
                // spaces, so a trimmed or differently padded value counts as valid.
                string sensorModel = Device.ReadValue<string>("SensorType_Model");

                IProLinkControl validSensorNoteLabel = _DeviceWidget.GetControl("ValidSensorNote");

                if (validSensorNoteLabel != null)
                {
                    ProLinkStaticTextBlock control = validSensorNoteLabel as ProLinkStaticTextBlock;
                    if (control != null)
                    {
                        control.Visible = (sensorModel == "Invalid         ");
                    }

                }

                // The calibration link is fetched twice under two types, one to set its status and
                // one to show or hide it.
                var validSensorNote_Sensor = _DeviceWidget.GetControl("ValidSensorNote_Sensor");
                
                if(validSensorNote_Sensor != null)
                {
                    var txtBlock = validSensorNote_Sensor as ProLinkStaticTextBlock;
                    var imageHyperlinkControl = _DeviceWidget.GetControl("CalibrationDataLink") as IProLinkStatusControl;
                    var hyperlinkControl = _DeviceWidget.GetControl("CalibrationDataLink") as ProlinkImageHyperlinkData;
                    // Nothing changes unless both the text block cast and the hyperlink cast
                    // succeed. If the model is invalid but the status interface is missing, the
                    // link is hidden.
                    if (txtBlock != null && hyperlinkControl != null )
                    {
                        txtBlock.Visible = sensorModel == "Invalid         ";

                        if (sensorModel == "Invalid         " && imageHyperlinkControl != null)
                        {
                            hyperlinkControl.Visible = true;
                            imageHyperlinkControl.SetStatus("True");
                        }
                        else
                        {
                            hyperlinkControl.Visible = false;
                        }        
                                            
                    }
                }

            }
        }

    }
}
