namespace ProLink.DeviceUI
{
    /// <summary>
    /// Enumeration item values PMCalculationHelper maps the API 2540 CTL table codes (API2540CTLTableType) to.
    /// </summary>
    public static class ProcessMeasurementUnitsParams
    {
        /// <summary>
        /// Items of APIChapterATables for the degrees API and SGU table codes, as APIChapterATablesOrionPrint prints the
        /// same codes (17, 49: 1; 18, 50: 2; 19, 51: 4; 36, 68: 3; 53: 5; 69: 21; see Constants.APICHAPTERATABLESORION).
        /// </summary>
        public enum API_DENSITY_CRUDE
        {
            CRUDE_API = 1,
            JP4_API = 2,
            NGL_API = 3,
            FUEL_OIL_SGU = 3,
            JA1_JP5_API = 4,
            JET_API = 5,
            JET_FUEL_SGU = 21
        }

        /// <summary>
        /// Items of APIChapterATables for the kg/m3 table codes, as APIChapterATablesOrionPrint prints them
        /// (81: 1; 82: 2; 100: 3; 83: 4).
        /// </summary>
        public enum PROD_DENSITY_UNITS
        {
            GAS_KGM3 = 1,
            REFINERY_KGM3 = 2,
            SPECIAL_KGM3 = 3,
            PET_PROD_KGM3 = 4
        }

        /// <summary>
        /// Items of APIUnits, which are density unit codes (DeriveDensityUnitCode's result is compared with and written
        /// as DensityUnitCode; Gen5PMConfigurationOperation sets APIUnits to 92 or 90): 104 degrees API, 90 SGU, 92 kg/m3
        /// (GALRAVIO.Device.Unit_Code DU_DEGRESS_API, DU_SG, DU_KG_PER_CUMETER).
        /// </summary>
        public enum PETROLEUM_UNITS
        {
            SGU = 90,
            KGM3 = 92,
            API = 104
        }
    }
}
