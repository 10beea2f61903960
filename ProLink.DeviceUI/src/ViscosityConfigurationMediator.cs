/*
 * Handles the viscosity calibration factor of the viscosity configuration widget. When the
 * subscription starts, it limits the factor's text control to 14 characters. On HART devices it
 * also reads the slope and offset calibration factors and shows them as one string: the slope
 * formatted to 8 characters followed by the offset formatted to 6. SetViscosityCalFactor_Hart does
 * the reverse, splitting an entered string at character 8 and writing the parts back as slope and
 * offset. The remaining overrides only call the base class.
 */
using System;
using System.Globalization;
using NLog;

using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class ViscosityConfigurationMediator : WidgetMediatorBase
    {

        #region P R I V A T E   V A R I A B L E S
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A fixed en-US culture gives "." as the decimal separator, which GetFlowCalFormatData
        /// searches for, whatever the PC's locale.
        /// </summary>
        private readonly CultureInfo Info = new CultureInfo("en-US");
        #endregion

        #region C O N S T R U C T O R S
        public ViscosityConfigurationMediator
       (
           string name,
           IDeviceWidget dataConfiguration,
           WidgetDefinition widgetDefinition
       )
            : base(name, dataConfiguration, widgetDefinition)
        { }
        #endregion

        #region I W I D G E T   M E D I A T O R

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetViscosityCalibrationFactor();
            SetCalibrationFactorMaxLength();
        }

        private void SetCalibrationFactorMaxLength()
        {
            // HART devices use the ViscosityCalFactor control and others use
            // ViscosityCalFactor_Str14. A control that is not a TextControl gets no limit.
            string viscosityCalItemName = this.Device.IsFeatureEnabled("IsHart") ? "ViscosityCalFactor" : "ViscosityCalFactor_Str14";
            IProLinkControl control = this._DeviceWidget.GetControl(viscosityCalItemName);
            if (control is TextControl)
            {
                (control as TextControl).MaxLength = 14;
            }
        }
        

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
        }
       
        /// <summary>
        /// To set Viscosity Calibration Factor
        /// </summary>
        /// <param name="viscosityCalDataItem"></param>
        public bool SetViscosityCalFactor_Hart(DataItem viscosityCalDataItem)
        {
            string viscosityCalFactorValue = viscosityCalDataItem.Value.ToString();
            float value = 0;
            // The length checks use the trimmed-start text, and the Substring split below uses the
            // trimmed-start string as well.
            if (viscosityCalFactorValue.TrimStart().Length <= 14)
            {
                // Up to 8 characters, the whole untrimmed text is written as the slope only, once
                // it parses as a float. A parse failure or a rejected write returns false, and the
                // offset is not touched.
                if (viscosityCalFactorValue.TrimStart().Length <= 8)
                {
                    if (float.TryParse(viscosityCalFactorValue, out value))
                    {
                        if (!StatusCode.IsGood(Device.Write("ViscositySlopeCalibrationFactor", viscosityCalFactorValue)))
                        {
                            return false;
                        }

                    }
                    else
                    {
                        return false;
                    }
                }

                else
                {
                    // From 9 to 14 characters, the first 8 become the slope and the remaining 1 to
                    // 6 the offset. For example, "1.0000000.5000" gives slope "1.000000" and
                    // offset "0.5000".
                    viscosityCalFactorValue = viscosityCalFactorValue.TrimStart();
                    int secondlength = viscosityCalFactorValue.Length - 8;
                    string slopeString = viscosityCalFactorValue.Substring(0, 8);
                    string offsetString = viscosityCalFactorValue.Substring(8, secondlength);

                    // A part that does not parse as a float is skipped without a write. The method
                    // still returns true unless an attempted write fails.
                    if (float.TryParse(slopeString, out value))
                    {
                        if (!StatusCode.IsGood(Device.Write("ViscositySlopeCalibrationFactor", slopeString)))
                        {
                            return false;
                        }
                    }
                    if (float.TryParse(offsetString, out value))
                    {
                        if (!StatusCode.IsGood(Device.Write("ViscosityOffsetCalibrationFactor", offsetString)))
                        {
                            return false;
                        }

                    }
                    return true;
                }
                return true;
            }
            // More than 14 characters after trimming the start is rejected with no write.
            return false;
        }

        /// <summary>
        /// To set FactoryValue into ViscosityCalFactor
        /// </summary>
        public void SetViscosityCalibrationFactor()
        {
            // On non-HART devices the widget keeps whatever value it already has.
            if (Device.IsFeatureEnabled("IsHart"))
            {
                DataItem viscosityCalFactor = this._DeviceWidget.GetItem("ViscosityCalFactor");
                float factoryValue1 = Device.ReadValue<float>("ViscositySlopeCalibrationFactor");
                float factoryValue2 = Device.ReadValue<float>("ViscosityOffsetCalibrationFactor");
                try
                {
                    string valueString1 = GetFlowCalFormatData(factoryValue1, 8);
                    string valueString2 = GetFlowCalFormatData(factoryValue2, 6);
                    // For example, slope 1 and offset 0.5 give "1.000000" and "0.5000", shown as
                    // "1.0000000.5000", the form SetViscosityCalFactor_Hart splits again.
                    string value = valueString1 + valueString2;
                    if (viscosityCalFactor != null)
                    {
                        _DeviceWidget.SetValue("ViscosityCalFactor", value);
                    }
                }
                catch (Exception Ex)
                {
                    // A formatting failure is logged and the widget value is left unchanged.
                    log.Error("Exception Captured", Ex);
                }
            }
        }

        /// <summary>
        /// For setting the format for the flow calibration factor
        /// </summary>
        private string GetFlowCalFormatData(float sourceData, int count)
        {
            // The 8-decimal rendering only serves to find how many characters come before the
            // decimal point, including any minus sign.
            string template1 = string.Format(Info, "{0:0.00000000}", sourceData);
            string template = "{0:0";
            int index = template1.IndexOf(".");
            if (index != -1)
            {
                // Appends a point and count-index-1 zeros, so the result is count characters wide.
                // For 1.0 with count 8, index is 1, the template becomes "{0:0.000000}" and the
                // output "1.000000". When index is count or more, the loop does not run and the
                // value is rounded to a whole number.
                for (int inner = 0; inner < count - index; inner++)
                {
                    if (inner == 0)
                        template += ".";
                    else
                        template += "0";
                }
            }
            template += "}";

            return string.Format(Info, template, sourceData);
        }
        #endregion
    }
}
