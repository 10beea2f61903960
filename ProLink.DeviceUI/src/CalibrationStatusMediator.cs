/*
 * Drives a device calibration page. Before each read, it relabels the Orion and CDM headers,
 * resets the CalibrationStatus control to ready, and decides whether RestoreFactoryZero is enabled
 * and visible. At subscription setup and on each device value change, it switches between the
 * calibration status panel and a not-permitted notice, based on secure mode and the
 * security-breach alarm. After subscribing, it enables or disables the start-calibration button
 * and the status link from the alert count and device status. All state lives in the widget's
 * controls, which are looked up by name. DisableStartCalibrationBtn is the shared helper that
 * gates the start button.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Data;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using ItemCollection = ProLink.Core.ItemCollection;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Overrides WidgetMediatorBase hooks. Each override calls the base method first, except
    /// AfterSubscribe, which calls it last.
    /// </summary>
    public class CalibrationStatusMediator : WidgetMediatorBase
    {
        /// <summary>
        /// Device type codes compared with Device.Identity.DeviceTypeCode. They are internal so
        /// ZeroCalibrationBaselinMediator can reuse the codes for its own gating of types 75, 76,
        /// 79 and 82.
        /// </summary>
        internal const int GasDensitometerDeviceType = 24;
        internal const int DeviceTypeCode36 = 36;
        internal const int FingerPrintZeroDeviceType = 40;
        internal const int DeviceTypeCode42 = 42;
        internal const int DeviceTypeCode65 = 65;
        internal const int Cmf300DeviceType = 70;
        internal const int Cmf400DeviceType = 72;
        internal const int Mvd9740DeviceType = 75;
        internal const int DeviceTypeCode76 = 76;
        internal const int DeviceTypeCode79 = 79;
        internal const int DeviceTypeCode82 = 82;
        internal const int DeviceTypeCode361 = 361;

        public bool calibrationStoppedManually;

        public CalibrationStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Runs before every read of the widget's items, so the labels, the status and the
        /// RestoreFactoryZero choices are reapplied on each refresh, not just once.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // Orion fork-density and Visconic remotes share the temperature header relabel, and
            // CDM remotes get the zero header relabel. Both run if both feature sets are enabled.
            if (Device.IsFeatureEnabled("IsOrionForkDensityRemote") || Device.IsFeatureEnabled("IsOrionVisconicRemote"))
            {
                ApplyOrionLabels();
            }

            if (Device.IsFeatureEnabled("IsOrionCDMRemote"))
            {
                ApplyCDMLabels();
            }

            IProLinkStatusControl calibtatusHyperLink = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;

            if (calibtatusHyperLink != null)
            {
                // Sets the link back to ready before each read, replacing whatever state the
                // control showed before.
                calibtatusHyperLink.SetStatus("CalibrationReadytoRun");
            }

            IProLinkControl restoreFactoryZero = _DeviceWidget.GetControl("RestoreFactoryZero");

            if (restoreFactoryZero != null)
            {
                // For type 40 the button starts disabled and is enabled only when
                // FingerPrintVarAverage reads non-zero. For example, 0.0 keeps it disabled and 0.3
                // enables it.
                if (Device.Identity.DeviceTypeCode == FingerPrintZeroDeviceType)
                {
                    restoreFactoryZero.Enabled = false;

                    int fingerPrintUnits = Device.ReadValue<int>("MeterFingerPrintUnits");
                    int fpType = Device.ReadValue<int>("FingerPrintType");
                    int mppvidx = Device.ReadValue<int>("MeterFingerPrintPVIndex");

                    double fpVAvg = Device.ReadValue<double>("FingerPrintVarAverage");
                    if (fpVAvg != 0)
                    {
                        restoreFactoryZero.Enabled = true;
                    }
                }

                // Visibility is decided separately from Enabled. The button is hidden when the
                // device lacks MVD, is HART without ECoreSupported, or is HART and 8XX. For
                // example, HART with ECoreSupported and not Is8XX stays visible.
                if (!Device.IsFeatureEnabled("IsMVD") || (Device.IsFeatureEnabled("IsHart") && !Device.IsFeatureEnabled("ECoreSupported")) ||
                    (Device.IsFeatureEnabled("IsHart") && Device.IsFeatureEnabled("Is8XX")))
                {
                    restoreFactoryZero.Visible = false;
                }

                // Type 75 overrides the hiding above and shows the button whatever its feature
                // flags are.
                if (Device.Identity.DeviceTypeCode == Mvd9740DeviceType)
                {
                    restoreFactoryZero.Visible = true;
                }
            }
        }

        /// <summary>
        /// Reapplies the panel choice on every device value change, so the page follows secure mode
        /// and the breach alarm as they change. It then handles the gas densitometer sensor note.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);

            IProLinkControl calstatusWidget = _DeviceWidget.GetControl("CalibrationStatusWidget");
            IProLinkControl notpermitted = _DeviceWidget.GetControl("CalibrationNotPermitted");


            if (calstatusWidget != null)
            {
                // In secure mode the status panel is hidden and CalibrationNotPermitted is shown.
                // The exception is CMF300 or CMF400 with the security-breach alarm enabled, which
                // keeps the panel. Without secure mode the panel is shown.
                if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                {
                    if(Device.IsFeatureEnabled("IsAlarmSecurityBreachEnabled"))
                    {
                        if(Device.Identity.DeviceTypeCode == Cmf400DeviceType ||
                            Device.Identity.DeviceTypeCode == Cmf300DeviceType)
                        {
                            _DeviceWidget.ShowControl(calstatusWidget);
                            _DeviceWidget.HideControl(notpermitted);
                        }
                        else
                        {
                            _DeviceWidget.HideControl(calstatusWidget);
                            _DeviceWidget.ShowControl(notpermitted);
                        }
                    }
                    else
                    {
                        _DeviceWidget.HideControl(calstatusWidget);
                        _DeviceWidget.ShowControl(notpermitted);
                    }
                    
                }
                else
                {
                    _DeviceWidget.ShowControl(calstatusWidget);
                    _DeviceWidget.HideControl(notpermitted);
                }
            }

            //Update this control for the gas calibration sensor.
            if (Device.Identity.DeviceTypeCode == GasDensitometerDeviceType)
            {
                // The model is read as a string and compared verbatim, trailing spaces included,
                // so a trimmed value would not match.
                string modelVariant = Device.ReadValue<string>("SensorType_Model");
                IProLinkControl notesensor = _DeviceWidget.GetControl("ValidSensorNote_Sensor");
                if (notesensor != null)
                {

                    ProLinkStaticTextBlock note = notesensor as ProLinkStaticTextBlock;
                    IProLinkStatusControl calibHpyerlink = _DeviceWidget.GetControl("CalibrationDataLink") as IProLinkStatusControl;
                    ProlinkImageHyperlinkData calLink = _DeviceWidget.GetControl("CalibrationDataLink") as ProlinkImageHyperlinkData;
                    // Both the note and the link must exist, or nothing here changes. The note is
                    // hidden first and shown only for the invalid model.
                    if (note != null && calLink != null)
                    {
                        note.Visible = false;

                        // An invalid model shows the note. If the link is also an
                        // IProLinkStatusControl, it is made visible with status True and the
                        // method returns. Every other path falls through and hides the link.
                        if (modelVariant == "Invalid         ")
                        {
                            note.Visible = true;

                            if (calibHpyerlink != null)
                            {
                                calLink.Visible = true;
                                calibHpyerlink.SetStatus("True");
                                return;
                            }
                        }

                        calLink.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing while the status link reads CalibrationInProgress, so a running calibration
        /// keeps its button state. base.AfterSubscribe runs after the button state is set.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            IProLinkStatusControl calhyperlink = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
            if (calhyperlink != null)
            {
                if (!calhyperlink.GetStatus().ToString().Equals("CalibrationInProgress"))
                {
                    // True disables the start button and hides the status link. False enables the
                    // button and shows the link.
                    Boolean disableStartCalBnt = false;
                    // For the listed types the alert count decides. Zero alerts enable the button.
                    // Exactly one alert enables it only if the security-breach alarm is enabled.
                    // More than one alert disables it per the status test. All other types use the
                    // status test alone.
                    switch (Device.Identity.DeviceTypeCode)
                    {
                        case DeviceTypeCode36:
                        case DeviceTypeCode42:
                        case DeviceTypeCode65:
                        case Cmf300DeviceType:
                        case Cmf400DeviceType:
                        case DeviceTypeCode76:
                        case DeviceTypeCode82:
                        case DeviceTypeCode361:
                            if (Device.AlertCount == 0)
                            {
                                disableStartCalBnt = false;
                            }
                            else if (Device.AlertCount == 1)
                            {
                                if (Device.IsFeatureEnabled("IsAlarmSecurityBreachEnabled"))
                                {
                                    disableStartCalBnt = false;
                                }
                                else
                                {
                                    disableStartCalBnt = true;
                                }
                            }
                            else if (Device.AlertCount > 1)
                            {
                                // Evaluates to true exactly when DeviceStatus equals the
                                // SECURITYBREACH or DRIVEOVER code. For example, three alerts with
                                // status DRIVEOVER disable the button, and three alerts with any
                                // other status leave it enabled.
                                if (Device.IsFeatureEnabled("IsAlarmSecurityBreachEnabled"))
                                {
                                    //if securebreach is present or Drive gain overrange is present along with securitybreach is present
                                    disableStartCalBnt = ((Device.IsFeatureEnabled("IsAlarmSecurityBreachEnabled") && ((Convert.ToBoolean(Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.SECURITYBREACH)) == true) || (Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.DRIVEOVER)))) ||
                                        ((Convert.ToBoolean(Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.SECURITYBREACH)) == true) || (Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.DRIVEOVER))));
                                }
                                else
                                {
                                    disableStartCalBnt = (Convert.ToBoolean(Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.SECURITYBREACH)) == true) || (Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.DRIVEOVER));
                                }
                                
                            }
                            break;
                        default:
                            disableStartCalBnt = (Convert.ToBoolean(Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.SECURITYBREACH)) == true) || (Device.DeviceStatus == Convert.ToInt16(DEVICE_STATUS.DRIVEOVER));
                            break;
                    }

                    // The button and the status link always move together from the single flag.
                    DisableStartCalibrationBtn(disableStartCalBnt);
                    calhyperlink.Visible = !disableStartCalBnt;
                }
            }
            base.AfterSubscribe(sender, eventArgs);
        }

        /// <summary>
        /// Matches the widget definition name exactly as spelled and sets the header from a
        /// resource string. Other names, or a widget that is not a Widget, are left unchanged.
        /// </summary>
        private void ApplyOrionLabels()
        {
            Widget orionWidget = _DeviceWidget.Widget as Widget;

            if (orionWidget != null)
            {
                if (orionWidget.WidgetDefinition != null &&
                   orionWidget.WidgetDefinition.Name == "TempratureCalibrationOffSetPropertyGridWidget")
                {
                    orionWidget.SetHeaderLabel(Device.ResourceProvider.GetString("TemperatureOffset"));
                }

                if (orionWidget.WidgetDefinition != null &&
                   orionWidget.WidgetDefinition.Name == "TempratureCalibrationSlopePropertyGridWidget")
                {
                    orionWidget.SetHeaderLabel(Device.ResourceProvider.GetString("TempSlopeCalLabel"));
                }
            }
        }

        /// <summary>
        /// Only the ZeroCalibrationPropertyGridWidget definition is relabeled, using the
        /// ZeroVelocity resource string.
        /// </summary>
        private void ApplyCDMLabels()
        {
            Widget orionWidget = _DeviceWidget.Widget as Widget;

            if (orionWidget != null)
            {
                if (orionWidget.WidgetDefinition != null &&
                    orionWidget.WidgetDefinition.Name == "ZeroCalibrationPropertyGridWidget")
                {
                    orionWidget.SetHeaderLabel(Device.ResourceProvider.GetString("ZeroVelocity"));
                }
            }
        }

        /// <summary>
        /// Gen5 devices and types 75, 76, 79 and 82 get the secure-mode gating when the
        /// subscription is set up. This toggle pairs the panel with ZeroFunctionNotPermitted,
        /// whereas DeviceValueChanged uses CalibrationNotPermitted.
        /// </summary>
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            if (Device.IsGen5Device || 
                Device.Identity.DeviceTypeCode == Mvd9740DeviceType ||
                Device.Identity.DeviceTypeCode == DeviceTypeCode76 ||
                Device.Identity.DeviceTypeCode == DeviceTypeCode79 ||
                Device.Identity.DeviceTypeCode == DeviceTypeCode82)
            {
                IProLinkControl calstatusWidget = _DeviceWidget.GetControl("CalibrationStatusWidget");
                IProLinkControl notpermittedZeroFunction = _DeviceWidget.GetControl("ZeroFunctionNotPermitted");
                IProLinkControl notpermitted = _DeviceWidget.GetControl("CalibrationNotPermitted");

                if (calstatusWidget != null)
                {
                    if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                    {
                        if(Device.IsFeatureEnabled("IsAlarmSecurityBreachEnabled"))
                        {
                            // Within this block the CMF300/CMF400 branch can only be reached by
                            // Gen5 devices, because codes 70 and 72 are not in the outer type
                            // list.
                            if (Device.Identity.DeviceTypeCode == Cmf400DeviceType ||
                                Device.Identity.DeviceTypeCode == Cmf300DeviceType)
                            {
                                _DeviceWidget.ShowControl(calstatusWidget);
                                _DeviceWidget.HideControl(notpermittedZeroFunction);
                            }
                            else
                            {
                                _DeviceWidget.HideControl(calstatusWidget);
                                _DeviceWidget.ShowControl(notpermittedZeroFunction);
                            }
                        }
                        else
                        {
                            _DeviceWidget.HideControl(calstatusWidget);
                            _DeviceWidget.ShowControl(notpermittedZeroFunction);
                        }
                    }
                    else
                    {
                        _DeviceWidget.ShowControl(calstatusWidget);
                        _DeviceWidget.HideControl(notpermittedZeroFunction);
                    }
                }

                // Gated separately from the panel. When CalibrationNotPermitted is a static text
                // block, secure mode disables the start button and shows the text. Otherwise the
                // button is enabled and the text hidden.
                if (notpermitted != null)
                {
                    ProLinkStaticTextBlock workAround = notpermitted as ProLinkStaticTextBlock;

                    if (workAround != null)
                    {
                        if (Device.IsFeatureEnabled("IsSecureModeEnabled"))
                        {
                            DisableStartCalibrationBtn(true);
                            _DeviceWidget.ShowControl(workAround);
                        }
                        else
                        {
                            DisableStartCalibrationBtn(false);
                            _DeviceWidget.HideControl(workAround);
                        }
                    }
                }
            }

            //Get Sensor Variant for Gas Calibration and add new enumeration to existing enumeration defintion 
            if (Device.Identity.DeviceTypeCode == GasDensitometerDeviceType)
            {                
                // Attaches the extra LNG sensor model enumeration in two cases: firmware at least
                // 151 over Modbus or Modbus RTU, or simulation or offline with firmware at least
                // 15. For example, firmware 150 over Modbus gets no extra entries.
                UInt16 firmwareNumber = Device.ReadValue<UInt16>("TransmitterSoftwareVersionNumber");
                EnumDataItem sensorType = _DeviceWidget.GetItem("SensorType_Model") as EnumDataItem;
                EnumerationDefinition enumDef = Device.NDDADeviceConfiguration.GetEnumeration("LatestSensorModelLNGEnumeration");
                if (((firmwareNumber >= 151 && Device.IsFeatureSetMatch("IsModbus Or IsModbusRTU")) ||
                   Device.IsFeatureSetMatch("IsSimulation Or IsOffline") && firmwareNumber >= 15.0) )
                {
                    // If either the enum item or the enumeration definition is absent, the attach
                    // is skipped.
                    if (sensorType != null && enumDef != null)
                    {
                        sensorType.AttachExtraEnumeration(enumDef);
                    }
                }
            }


        }

        /// <summary>
        /// Looks for the start button as DoCal, then as DoCal1. True disables it and false enables
        /// it. If neither control exists, nothing happens.
        /// </summary>
        void DisableStartCalibrationBtn(bool value)
        {
            IProLinkControl control = _DeviceWidget.GetControl("DoCal");
            if (control == null)
            {
                control = _DeviceWidget.GetControl("DoCal1");
            }

            if (control != null)
            {
                if (value == false)
                {
                    _DeviceWidget.EnableControl(control);
                }
                else
                {
                    _DeviceWidget.DisableControl(control);
                }
            }
        }
    }
}
