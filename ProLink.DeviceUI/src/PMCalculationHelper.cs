using System;
using System.Linq;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// This class provides the API petroleum measurement calculation logic
    /// </summary>
    public class PMCalculationHelper
    {
        /// <summary>
        /// Reference to currently attached device
        /// </summary>
        public ClientNDDADevice Device { get; set; }

        /// <summary>
        /// IDeviceDataConfigurationView DeviceDataConfiguration
        /// </summary>
        private readonly IDeviceWidget _deviceDataConfigurationView;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="DeviceDataConfiguration">device configuration widget</param>
        public PMCalculationHelper(IDeviceWidget DeviceDataConfiguration)
        {
            // The widget is the source of the enum selections read by DeriveCTLCode and the target
            // of every derived setting. Device must also be assigned before any meter read is
            // made.
            _deviceDataConfigurationView = DeviceDataConfiguration;
        }

        /// <summary>
        /// This function reads the API Correction Table from meter.
        /// </summary>
        /// <returns>API Correction Table</returns>
        public int GetCTLCode()
        {
            // The meter may return null, a number or a string. A null becomes -1, which the
            // OnSelectUnits methods take as the signal to derive the code from the on-screen
            // selections instead.
            object value = null;
            Device.Read("API2540CTLTableType", out value);
            if (value == null)
            {
                value = -1;
            }
            int nCTLCode;
            // The value is parsed from its string form first. Convert.ToInt32 is only reached when
            // that string is not a plain integer.
            if (int.TryParse(Convert.ToString(value), out nCTLCode))
            {
                return nCTLCode;
            }
            else
            {
                return Convert.ToInt32(value);
            }
        }

        /// <summary>
        /// This function reads the density unit code from meter.
        /// </summary>
        /// <returns>Density Unit code</returns>
        public int GetDensityUnitCode()
        {
            // No fallback or range check is applied here. The code is returned exactly as the
            // meter reports it.
            return Device.ReadValue<int>("DensityUnitCode");
        }

        /// <summary>
        /// This function reads the refence temperature from meter.
        /// </summary>
        /// <returns>refence temperature.</returns>
        public double GetRefTemp()
        {
            return Device.ReadValue<double>("APIReferenceTemp");
        }
        /// <summary>
        /// This function reads the Temperature unit code.
        /// </summary>
        /// <returns>Temperature Unit Code</returns>
        public int GetTempUnitCode()
        {
            int iValue = 0;

            // This is the meter's configured temperature unit. SetRefTemp uses it to decide how to
            // convert the kg/m3 reference temperature.
            iValue = Device.ReadValue<int>("TemperatureUnitCode");

            return iValue;
        }

        /// <summary>
        /// This function maps the CTL code to the API table enum item.
        /// </summary>
        /// <param name="nCTLCode">CTL code</param>
        /// <returns>enum item value</returns>
        public int SetAPITabelEnumItem(int nCTLCode)
        {
            // The API table selection is keyed by the exact CTL code. Degrees API and SG variants
            // of the same product map to the same item, and every unlisted code yields -1.
            int ret = -1;
            switch (nCTLCode)
            {
                //Crude - 17, 49
                //JP4 - 18, 50
                //Jet A1/JP-5 - 19, 51
                //NGL - 36
                //Jet B - 53

                case 17:
                case 49:
                    ret =(int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.CRUDE_API;
                    break;
                case 18:
                case 50:
                    ret = (int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.JP4_API;
                    break;
                case 19:
                case 51:
                    ret = (int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.JA1_JP5_API;
                    break;
                case 53:
                    ret = (int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.JET_API;
                    break;               
                case 36:
                    ret = (int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.NGL_API;
                    break;
                //Fuel Oil - 68, 69
                case 68:
                    ret = (int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.FUEL_OIL_SGU;
                    break;
                case 69:
                    ret = (int)ProcessMeasurementUnitsParams.API_DENSITY_CRUDE.JET_FUEL_SGU;
                    break;

                //Special Products - 81, 82, 83
                case 81:
                    ret =(int)ProcessMeasurementUnitsParams.PROD_DENSITY_UNITS.GAS_KGM3;
                    break;
                case 82:
                    ret = (int)ProcessMeasurementUnitsParams.PROD_DENSITY_UNITS.REFINERY_KGM3;
                    break;
                case 83:
                    ret = (int)ProcessMeasurementUnitsParams.PROD_DENSITY_UNITS.PET_PROD_KGM3;
                    break;
                case 100:
                    ret =(int) ProcessMeasurementUnitsParams.PROD_DENSITY_UNITS.SPECIAL_KGM3;
                    break;
                default:
                    ret = -1;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This function maps the CTL code to the API units enum item.
        /// </summary>
        /// <param name="nCTLCode">CTL code</param>
        /// <returns>enum item value</returns>
        public int SetAPIUnitsEnumItem(int nCTLCode)
        {
            // Besides returning the units item, each recognised code immediately pushes the
            // matching temperature unit and reference temperature into the on-screen settings. The
            // call therefore has side effects and is not a pure lookup. An unlisted code returns
            // -1 and changes nothing.
            int ret=-1;
            switch (nCTLCode)
            {
                //Crude - 17
                //JP4 - 18
                //Jet A1/JP-5 - 19
                //NGL - 36
                case 17:
                case 18:
                case 19:
                case 36:
                    ret =  (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.API;
                    OnSelectUnitsAPI();
                    break;
                //Crude - 49
                //JP4 - 50
                //Jet A1/JP-5 - 51
                //Jet B - 53
                //Fuel Oil - 68, 69
                case 49:
                case 50:
                case 51:
                case 53:
                case 68:
                case 69:
                    ret =  (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    OnSelectUnitsSGU();
                    break;
                //Special Products - 81, 82, 83
                case 81:
                case 82:
                case 83:
                case 100:
                    ret =  (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.KGM3;
                    // The kg/m3 branch passes the code through, while the API and SGU branches
                    // re-read the code from the meter and ignore the argument.
                    OnSelectUnitsKGM3(nCTLCode);
                    break;
                default:
                    ret = -1;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This function derives the refence temparature unit code.
        /// </summary>
        /// <param name="nCTLCode">nCTLCode</param>
        /// <returns>refence temparature unit code</returns>
        public int DeriveTempUnitCode(int nCTLCode)
        {
            // Every petroleum table code maps to Fahrenheit and every kg/m3 code to Celsius. -1
            // means the code is unknown, and callers use it to leave the unit untouched.
            int ret = -1;

            switch (nCTLCode)
            {
                //Crude - 17, 49
                //JP4 - 18, 50
                //Jet A1/JP-5 - 19, 51
                //NGL - 36
                //Jet B - 53
                //Fuel Oil - 68, 69
                case 17:
                case 18:
                case 19:
                case 36:
                case 49:
                case 50:
                case 51:
                case 53:
                case 68:
                case 69:
                    ret = Convert.ToInt32(TempratureUnitCode.TU_FAHRENHEIT);
                    break;

                //Special Products - 81, 82, 83
                //Special Others - 100
                case 81:
                case 82:
                case 83:
                case 100:
                    ret = Convert.ToInt32(TempratureUnitCode.TU_CELSIUS);
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This function derives the refence temparature.
        /// </summary>
        /// <param name="nCTLCode">nCTLCode</param>
        /// <returns>refence temparature</returns>
        public double DeriveRefTemp(int nCTLCode)
        {
            double ret =0.0;

            switch (nCTLCode)
            {
                //Crude - 17, 49
                //JP4 - 18, 50
                //Jet A1/JP-5 - 19, 51
                //NGL - 36
                //Jet B - 53
                //Fuel Oil - 68, 69
                case 17:
                case 18:
                case 19:
                case 36:
                case 49:
                case 50:
                case 51:
                case 53:
                case 68:
                case 69:
                    ret = 60.0;
                    break;

                //Special Products - 81, 82, 83
                //Special Others - 100                
                case 81:
                case 82:
                case 83:
                case 100:
                    ret = GetRefTemp();
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This function derives the density unit code.
        /// </summary>
        /// <param name="nCTLCode">nCTLCode</param>
        /// <returns>density unit code</returns>
        public int DeriveDensityUnitCode(int nCTLCode)
        {
            // The density unit follows the code's offset group: 17 to 36 map to degrees API, 49 to
            // 69 to SGU, and 81 to 100 to kg/m3. Code 53 is the one SGU code with no degrees API
            // counterpart here.
            int ret = -1;

            switch (nCTLCode)
            {
                //Crude - 17, 49
                //JP4 - 18, 50
                //Jet A1/JP-5 - 19, 51
                //NGL - 36
                //Jet B - 53
                //Fuel Oil - 68, 69
                case 17:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.API;
                    break;
                case 49:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    break;
                case 18:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.API;
                    break;
                case 50:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    break;
                case 19:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.API;
                    break;
                case 51:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    break;
                case 53:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    break;
                case 36:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.API;
                    break;
                case 68:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    break;
                case 69:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.SGU;
                    break;

                //Special Products - 81, 82, 83
                case 81:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.KGM3;
                    break;
                case 82:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.KGM3;
                    break;
                case 83:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.KGM3;
                    break;
                case 100:
                    ret = (int)ProcessMeasurementUnitsParams.PETROLEUM_UNITS.KGM3;
                    break;
                default:
                    break;
            }
            return ret;
        }

        /// <summary>
        /// This function derives the CTL code.
        /// </summary>
        /// <returns>CTL code</returns>
        public int DeriveCTLCode()
        {
            // The code is built from two choices: a base value for the selected table family plus
            // an offset for the selected units. For example, crude (1) with degrees API (+16)
            // gives 17, and with SG (+48) gives 49. Crude with kg/m3 (+80) gives 81, which the
            // mapping methods treat as a special product.
            int ret = -1;
            EnumDataItem eItem = _deviceDataConfigurationView.GetItem("APIChapterATables") as EnumDataItem;
            EnumDataItem eUnitItem = _deviceDataConfigurationView.GetItem("APIUnits") as EnumDataItem;

            if (eItem.IsSelectedEnumItem("GeneralizedCrudeorJP4APIChapterATables"))
            {
                // Each table choice sets only the base value. The final code is not complete until
                // the unit offset below is added.
                ret = 1;//Crude Oil
            }
            else if (eItem.IsSelectedEnumItem("GeneralizedProductsAPIChapterBTables"))
            {
                ret = 2;//Jet Fuels
            }
            else if (eItem.IsSelectedEnumItem("UserDefinedTECAPIChapterCTables"))
            {
                ret = 20;// special application
            }
            else if (eItem.IsSelectedEnumItem("GeneralizedLubricantsAPIChapterDTables"))
            {
                ret = 3;//Fuel Oils

            }
            else if (eItem.IsSelectedEnumItem("LPGAPIChapterEtables")) //API Chapter 11.2.2 Table 6A
            {
                ret = 21;//LPG             
            }
            else if (eItem.IsSelectedEnumItem("NGLAPIChapterEtables")) //API Chapter 11.2.2 Table 6B
            {
                ret = 5;//NGL               
            }

            // With no matching table, the base stays -1, so an offset gives 15, 47 or 79. These
            // match no case in the mapping methods, which then return their defaults. With no
            // matching unit, the bare base is returned, and that also matches no case.
            if (eUnitItem.IsSelectedEnumItem("DegreesAPIReferenceTemperatureis60F"))
            {
                ret = ret + 16;
            }
            else if (eUnitItem.IsSelectedEnumItem("RelativeDensitySGReferenceTemperatureis60F"))
            {
                ret = ret + 48;
            }
            else if (eUnitItem.IsSelectedEnumItem("kgm3ReferenceTempReferenceTemperatureisUserDefined"))
            {
                ret = ret + 80;
            }
            return ret;
        }
        /// <summary>
        /// This function sets the refence temparature unit.
        /// </summary>
        /// <param name="nCTLCode">nCTLCode</param>
        public void SetTempUnits(int nCTLCode)
        {
            int unitCode = DeriveTempUnitCode(nCTLCode);
            // An unknown code leaves the existing on-screen unit as it is rather than writing -1
            // into it.
            if (unitCode != -1)
            {
                // The write is skipped when the widget has no APIReferenceTempUnit DataItem.
                if (_deviceDataConfigurationView.GetItem("APIReferenceTempUnit") is DataItem APITempUnitsitem)
                {
                    APITempUnitsitem.Value = unitCode;
                }
            }
        }

        /// <summary>
        /// This function sets the refence temparature.
        /// </summary>
        /// <param name="nCTLCode">nCTLCode</param>
        public void SetRefTemp(int nCTLCode)
        {
            // The reference temperature is derived before anything is written. For codes 81, 82,
            // 83 and 100 it comes from the meter's own APIReferenceTemp rather than a fixed value.
            // For any unlisted code it is 0.0.
            double dTemp = DeriveRefTemp(nCTLCode);
            int unit = DeriveTempUnitCode(nCTLCode);
            int iUnitCode = GetTempUnitCode();

            // Conversion by the meter's temperature unit only happens when the derived unit is not
            // Fahrenheit, so only for the kg/m3 codes or an unknown code. The fixed 60.0 for the
            // degrees API and SGU codes is written unchanged.
            if (unit != Convert.ToInt32(TempratureUnitCode.TU_FAHRENHEIT))
            {
                switch (iUnitCode)
                {
                    case (int)TempratureUnitCode.TU_RANKINE://Rankine
                        dTemp = (float)((5.0 / 9.0) * (dTemp - 491.67));
                        break;
                    case (int)TempratureUnitCode.TU_FAHRENHEIT: //Fahrenheit                        
                        // Worked example: a meter value of 68 in Fahrenheit gives (5/9) * (68 -
                        // 32) = 20.
                        dTemp = (float)((5.0 / 9.0) * (dTemp - 32));
                        break;
                    case (int)TempratureUnitCode.TU_KELVIN://Kelvin
                        dTemp = (float)((dTemp) - 273.16);
                        break;
                }
            }
            // The value is written through SetUserValue only if the widget holds an
            // APIReferenceTemp DataItem. Otherwise the derived value is dropped without an error.
            if (_deviceDataConfigurationView.GetItem("APIReferenceTemp") is DataItem dataItem)
            {
                dataItem.SetUserValue(dTemp);
            }
        }

        /// <summary>
        /// This function processes select units KGM3 page.
        /// </summary>
        /// <param name="CTLCode">CTLCode</param>
        public void OnSelectUnitsKGM3(int CTLCode)
        {
            // -1 means the caller has no code, so it is rebuilt from the table and unit selections
            // currently on screen.
            if (CTLCode == -1)
            {
                CTLCode = DeriveCTLCode();
            }
            EnumDataItem eItem = _deviceDataConfigurationView.GetItem("APIUnits") as EnumDataItem;
            // Settings are only rewritten when kg/m3 is the selected unit and the item is hot.
            // Otherwise the current temperature settings are kept.
            if (eItem.IsSelectedEnumItem("kgm3ReferenceTempReferenceTemperatureisUserDefined") && eItem.IsHot == true)
            {
                SetTempUnits(CTLCode);
                SetRefTemp(CTLCode);
            }
        }

        /// <summary>
        /// This function processes select units SGU page.
        /// </summary>
        public void OnSelectUnitsSGU()
        {
            GetRefTemp();
            // The meter's code takes priority. The on-screen selections are only used when the
            // meter returns nothing.
            int nCTLCode = GetCTLCode();
            if (nCTLCode == -1)
            {
                nCTLCode = DeriveCTLCode();
            }
            // The unit is set before the temperature, and SetRefTemp derives the unit again
            // itself, so it does not depend on this write having succeeded.
            SetTempUnits(nCTLCode);
            SetRefTemp(nCTLCode);
        }

        /// <summary>
        /// This function processes select units API page.
        /// </summary>
        public void OnSelectUnitsAPI()
        {
            // As for SGU, the code read from the meter is preferred, and the code derived from the
            // screen is the fallback when the read yields -1.
            int nCTLCode = GetCTLCode();
            if (nCTLCode == -1)
            {
                nCTLCode = DeriveCTLCode();
            }
            SetTempUnits(nCTLCode);
            SetRefTemp(nCTLCode);
        }
    }
}
