/*
 * Integer sensor model codes; each constant is compiled into the code that reads it, so a changed
 * value takes effect only once callers are rebuilt.
 */
namespace GALRAVIO.Device
{
    //=============================================================================
    //===================== Sensor related lists ==================================
    //=============================================================================
    public static class SensorTypeCode

    {
        /// <summary>
        /// The codes are not in numeric order (8, 7, 119, 10, 28), so nothing should assume a range
        /// or ordering among them.
        /// </summary>
        public const int SM_CMF400M = 8;
        public const int SM_CMFHC3 = 7;
        public const int SM_CMF350 = 119;
        public const int SM_CMF300 = 10;
        public const int SM_DS600S = 28;

        public const int SM_E400M_IS = 80;
        public const int SM_E400PLUS_IS = 81;
        public const int SM_F_H300 = 82;
        public const int SM_F_H300D = 83;

        public const int SM_HC3 = 103; //Specifc to the icon on the dashboard.

        public const int SM_HC2 = 106;
        public const int SM_HC4 = 107;
        public const int SM_F300 = 129;
        public const int SM_F400 = 131;

    }
}
