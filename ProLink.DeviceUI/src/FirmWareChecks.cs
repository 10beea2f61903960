/*
 * Decides whether the connected device may run meter verification and sets the wizard's published
 * state, the baseline table's visibility and the Back, Next and Finish buttons to match.
 * AfterReadItems works out support once per instance from the type code and software revision,
 * using fixed thresholds in SetOnlineSupported or, for four type codes, a minimum revision read
 * from a password-protected spreadsheet by CompareSensorRelatedValues. On every read it then takes
 * the SMVMeterParamsZero flag from another widget and combines it with the cached support result.
 * EnableDisableWizardButtons applies the button states to the baseline wizard.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows;
using NLog;
using GALRAVIO.Device;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.Core.Util;
using ExcelDataReader;
using System.Data;

namespace ProLink.DeviceUI
{    
    public class FirmWareChecks : WidgetMediatorBase
    {
        #region Fields
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guards the support calculation in AfterReadItems so it runs only on the first read;
        /// later reads reuse DeviceRevSupported.
        /// </summary>
        bool ExecutedOnce;
        /// <summary>
        /// Cached support result; false until one of the checks in AfterReadItems sets it.
        /// </summary>
        bool DeviceRevSupported = false;
        /// <summary>
        /// Last outcome of the spreadsheet comparison; it starts true and keeps its previous value
        /// when no matching sensor row is found, and it is what CompareSensorRelatedValues returns.
        /// </summary>
        bool versionPass = true;
        /// <summary>
        /// Refreshed from the SMVMeterParamsZero item on each read; selects between the zero and
        /// non-zero parameter states.
        /// </summary>
        bool IsCalibrationFactorsZero = false;

        #endregion

        #region Constructor
        public FirmWareChecks(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region Public Methods     
        /// <summary>
        /// Finds the row for sensor model sensval in the Old SSCParams sheet, reads the minimum
        /// revision in column j and sets versionPass to whether softwareRevision meets it.
        /// Revisions above 99 are divided by 100 first: 400 becomes 4, which passes against a cell
        /// holding 4 or less. If the file is missing, the model isn't found or an exception is
        /// logged, the current versionPass is returned.
        /// </summary>
        public bool CompareSensorRelatedValues(int j, string sensval, decimal softwareRevision)
        {
            try
            {
                byte e = 0;
                if (softwareRevision > 99)
                {
                    softwareRevision = softwareRevision / 100;
                }
                byte i = 0;
                StatusCode statusCode = StatusCode.Bad;
                try
                {
                    // The spreadsheet is read from the application folder on each call, with its
                    // password decrypted from the engineering-document key setting.
                    if (File.Exists(ProLinkPath.ApplicationPath + "\\ER-20018334_BJ.xlsx"))
                    {
                        var conf = new ExcelReaderConfiguration
                        {
                            Password = ProLink.Controls.EncryptionDecryption.Decrypt(ProLinkSettings.EngineeringDoc_Key.Enc_Key, "")
                        };

                        var stream = File.Open(ProLinkPath.ApplicationPath + "\\ER-20018334_BJ.xlsx", FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                        if (stream != null)
                        {
                            var reader = ExcelReaderFactory.CreateOpenXmlReader(stream, conf);
                            if (reader != null)
                            {
                                var result = reader.AsDataSet();
                                DataTable dataTable = result.Tables["Old SSCParams"];
                                List<string> rows = new List<string>();
                                // The loop skips the first 15 rows, so px starts at 15 and e is the
                                // index of the row holding the matching sensor model.
                                byte px = 15;
                                // Column 0's text must equal sensval exactly, and only the first
                                // matching row is used.
                                foreach (DataRow row in dataTable.Rows.Cast<DataRow>().Skip(15))
                                {
                                    if (row[0].ToString() == Convert.ToString(sensval))
                                    {
                                        e = px;
                                        break;
                                    }
                                    else
                                    {
                                        px++;
                                    }
                                }
                                // Because px starts at 15, e is at least 15 whenever a match was
                                // found, so zero means no match.
                                if (e > 0)
                                {
                                    // Cell text that doesn't parse as a double, such as an empty
                                    // cell, leaves val at 0, so every revision passes against it.
                                    string s = dataTable.Rows[e][j] == null ? "0" : dataTable.Rows[e][j].ToString();
                                    double val = 0;
                                    double.TryParse(s, out val);
                                    if ((double)softwareRevision >= val)
                                    {
                                        this.versionPass = true;
                                    }
                                    else
                                    {
                                        this.versionPass = false;
                                    }
                                    i++;
                                }
                            }
                            reader.Close();
                        }
                        stream.Close();
                    }
                }
                catch (Exception ex)
                {
                    log.Error("CommissioningWizardTaskSelectionMediator.cs :: FirmWareChecks : CompareSensorRelatedValues() - " + ex.Message);
                }
            }
            catch (Exception ex)
            {
                log.Error("CommissioningWizardTaskSelectionMediator.cs ::FirmWareChecks : CompareSensorRelatedValues() " + ex.Message);
            }
            return versionPass;
        }
        /// <summary>
        /// Runs on every item read; the support decision is computed once, but the zero-parameter
        /// flag, published state, table visibility and buttons are re-applied each time.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // The sensor model type and the zero-parameter flag both come from this widget; when
            // it is absent, the model type stays empty and the flag keeps its last value.
            IDeviceWidget deviceWidget = Device.Context.GetWidget("Step2EnterOrverifyWidget");
            ProLink.Core.UI.IProLinkControl objBaselineTable = _DeviceWidget.GetControl("FieldBaselineTable");
            TableFormationControl ctrlColumn = null;
            // Set only inside the first-run block, so on later reads it is still false when the
            // unlicensed check near the end uses it.
            bool isMCOptionOrderMother = false;
            if (objBaselineTable != null)
            {
                ctrlColumn = objBaselineTable as TableFormationControl;
            }
            if (!ExecutedOnce)
            {
                ExecutedOnce = true;

                int deviceCode = this.Device.Identity.DeviceTypeCode;
                ushort revision = this.Device.ReadValue<ushort>("TransmitterSoftwareVersionNumber");
                bool isECPConnected = false;

                if (this.Device.IsFeatureEnabled("IsMeasurementConfidence") || this.Device.IsFeatureEnabled("IsMCValnelioV623"))
                    isMCOptionOrderMother = true;

                if (Device.IsFeatureEnabled("IsEnhancedCoreConnected"))
                    isECPConnected = true;

                // These four type codes take their minimum revision from the spreadsheet, each
                // from its own column: rowIndex is passed as the column index j. defaultRev is
                // used only for the NewSensor case.
                if (this.Device.Identity.DeviceTypeCode == 50 || this.Device.Identity.DeviceTypeCode == 54
                    || this.Device.Identity.DeviceTypeCode == 52 || this.Device.Identity.DeviceTypeCode == 55) //fOT Code
                {
                    int rowIndex = 0;
                    ushort defaultRev = 0;

                    switch (Device.Identity.DeviceTypeCode)
                    {
                        case 50:
                            rowIndex = 38;
                            defaultRev = 400;
                            break;
                        case 54:
                            rowIndex = 40;
                            defaultRev = 260;
                            break;
                        case 52:
                            rowIndex = 39;
                            defaultRev = 530;
                            break;
                        case 55:
                            rowIndex = 41;
                            defaultRev = 190;
                            break;
                    }
                    String SensorModelType = string.Empty;
                    if (deviceWidget != null)
                    {
                        var sensorModelTypeItem = deviceWidget.GetItem("SensorModelType");
                        if (sensorModelTypeItem != null && sensorModelTypeItem.Value != null)
                        {
                            SensorModelType = sensorModelTypeItem.Value.ToString();
                        }
                    }
                    // Any other model type goes to the spreadsheet lookup, which divides the
                    // revision by 100.
                    if (SensorModelType != "NewSensor")
                    {
                        DeviceRevSupported = CompareSensorRelatedValues(rowIndex, SensorModelType, (decimal)revision);
                    }
                    else
                    { //Dummy sensor
                        // The NewSensor case compares the unscaled revision strictly: for type
                        // code 50, revision 401 is supported but 400 is not, and
                        // DeviceRevSupported otherwise keeps its prior value.
                        if (revision > defaultRev)
                        {
                            DeviceRevSupported = true;
                        }
                    }
                }
                else
                {
                    // Other type codes use the fixed thresholds in SetOnlineSupported, whose
                    // result the two checks below can then raise to true.
                    SetOnlineSupported(deviceCode, revision, isECPConnected, out DeviceRevSupported);
                    if (Device.IsGen5Device || (this.Device.Identity.DeviceTypeCode == 78) || (this.Device.Identity.DeviceTypeCode == 76) || (this.Device.Identity.DeviceTypeCode == 79))
                    {
                        // Gen5 devices and type codes 76, 78 and 79 are supported whenever either
                        // measurement-confidence feature is on and the CP revision is at least
                        // 440, even if SetOnlineSupported said no.
                        if ((isMCOptionOrderMother == true) && (Device.GetCPRevision() >= 440))
                        {
                            DeviceRevSupported = true;
                        }
                    }
                    if (Device.Identity.DeviceTypeCode == 75) // GALRAVIO device
                    {

                        if (isMCOptionOrderMother == true)
                        {
                            DeviceRevSupported = true;
                        }
                    }
                }
                ExecutedOnce = true;
            }
            if (deviceWidget != null)
            {
                var smvParamsZero = deviceWidget.GetItem("SMVMeterParamsZero");
                if (smvParamsZero != null && smvParamsZero.Value != null)
                {
                    IsCalibrationFactorsZero = Convert.ToBoolean(smvParamsZero.Value);
                }
            }

            //To enable start verification for 1600E based SMV charming station and MMIplus
            if (Device.Identity.DeviceTypeCode == 75)
            {
                // Type code 75 is forced to supported on every read, whatever the cached first-run
                // result.
                DeviceRevSupported = true;
            }

            // Supported with zero calibration parameters allows Back only; supported with non-zero
            // parameters allows Back and Next; unsupported disables all three buttons and shows
            // the baseline table.
            if (DeviceRevSupported)
            {
                if (IsCalibrationFactorsZero)
                {
                    _DeviceWidget.PublishState("OnlineWithSMVParamsZero");
                    EnableDisableWizardButtons(true, false, false);

                    if (ctrlColumn != null) ctrlColumn.Visible = false;
                }
                else
                {
                    _DeviceWidget.PublishState("OnlineWithSMVParamsNonZero");
                    if (ctrlColumn != null) ctrlColumn.Visible = false;

                    // IsNextButtonDisable is true only while the button update runs and is reset
                    // to false right after it.
                    _DeviceWidget.Context.Device.IsNextButtonDisable = true;
                    EnableDisableWizardButtons(true, true, false);
                    _DeviceWidget.Context.Device.IsNextButtonDisable = false;
                }
            }
            else
            {
                _DeviceWidget.PublishState("OnlineNotSupported");
                EnableDisableWizardButtons(false, false, false);

                if (ctrlColumn != null) ctrlColumn.Visible = true;
            }

            //To validate charming station SMV counts for 5700 & FRP
            if (!(Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed")))
            {
                // Without the meter verification license, Gen5 and FRP devices have their state
                // overridden. Zero parameters give Back only. Non-zero parameters disable all
                // buttons when no measurement-confidence option was seen and the CP revision is
                // below 440 or the type code is 71, except for type code 75. The table is hidden
                // either way.
                if (Device.IsGen5Device || Device.IsFRPDevice)
                {
                    if (IsCalibrationFactorsZero)
                    {
                        _DeviceWidget.PublishState("5700OnlineWithSMVParamsZero");
                        EnableDisableWizardButtons(true, false, false);
                    }
                    else
                    {
                        if ((isMCOptionOrderMother == false) && (Device.GetCPRevision() < 440 || Device.Identity.DeviceTypeCode == 71))
                        {
                            if (!(Device.Identity.DeviceTypeCode == 75)) // GALRAVIO device
                            {
                                _DeviceWidget.PublishState("5700OnlineWithSMVParamsNonZero");
                                EnableDisableWizardButtons(false, false, false);
                            }
                        }
                    }
                    if (ctrlColumn != null) ctrlColumn.Visible = false;
                }
            }
        }

        /// <summary>
        /// Sets deviceRevSupported from the type code, a scaled revision and whether the enhanced
        /// core is connected; unknown type codes leave it false. Revisions above 99 are divided by
        /// 10 in decimal, so 325 becomes 32.5 and 410 becomes 41.0.
        /// </summary>
        public void SetOnlineSupported(int deviceTypeCode, decimal softwareRevision, Boolean isECPConnected, out bool deviceRevSupported)
        {
            deviceRevSupported = false;

            if (softwareRevision > 99)
            {
                softwareRevision = softwareRevision / 10;
            }

            switch (deviceTypeCode)
            {
                case 22: //RFT9739
                    {
                        if (isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                // Example: type code 44 with revision 325 scales to 32.5, which meets 32, so it is
                // supported only when isECPConnected is true.
                case 44:
                    {
                        if (softwareRevision >= 32 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                // Type code 50 is the only case gated on revision alone, without the enhanced core
                // connection.
                case 50:
                    {
                        if (softwareRevision >= 41)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 52:
                    {
                        if (softwareRevision >= 53 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 54:
                    {
                        if (softwareRevision >= 28 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 55: //H300
                    {
                        if (softwareRevision >= 20 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 65: //PC
                    {
                        if (softwareRevision >= 80 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 36: //ELITE
                case 37: //ProCone
                case 38: //Megaflex
                case 39: //Ultraflex
                case 41: //SandwichFlex
                case 42: //MFC400
                case 361://MiniFlowCone
                    {
                        if (softwareRevision >= 60 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 43://CFS010
                    {
                        if (softwareRevision >= 60 && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                // These type codes, and 79 below, ignore the revision and need both the meter
                // verification license and the enhanced core connection.
                case 70://CMFD
                case 72://CMFS-AG
                case 73://CMFP-EH
                case 74://CMFP-PM
                case 71://CMFP-SIL
                case 78://CMFX-EHC
                case 76://CMFX-SIL
                    {
                        if (Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed") && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                case 79://CMFP3I-EHC: This is (GEN5) CMF Ecolite High Modulus
                    {
                        deviceRevSupported = false;
                        if (Device.IsFeatureEnabled("IsMeterVerificationFeatureLicensed") && isECPConnected == true)
                        {
                            deviceRevSupported = true;
                        }
                    }
                    break;
                default:
                    break;
            }

        }
        /// <summary>
        /// Finds the MeterVerificationBaselineWizard widget through the device context and passes
        /// the three flags to its SetButtonState; if that widget is missing or isn't a
        /// WizardWidget, nothing changes.
        /// </summary>
        public void EnableDisableWizardButtons(bool BackBtn, bool NextBtn, bool FinishBtn)
        {
            IDeviceWidget currentWidget = Device.Context.GetWidget("MeterVerificationBaselineWizard");
            if (currentWidget != null)
            {
                var wizard = currentWidget.Widget as WizardWidget;
                if (wizard != null)
                    wizard.SetButtonState(BackBtn, NextBtn, FinishBtn);
            }
        }

        #endregion
    }

}
