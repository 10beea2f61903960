/*
 * Numeric sensor model codes. The entries are not in numeric order and no value repeats, so a
 * lookup by value must compare against each constant rather than rely on position.
 */
namespace ProLink.DeviceUI
{
    public static class SensorTypeCode
    {
        public const int SM_CMF400M     = 8;
        public const int SM_CMFHC3      = 7;
        public const int SM_CMF350      = 119;
        public const int SM_CMF300      = 10;
        public const int SM_DS600S      = 28;
        public const int SM_E400M_IS    = 80;
        public const int SM_E400PLUS_IS = 81;
        public const int SM_F_H300      = 82;
        public const int SM_F_H300D     = 83;
        public const int SM_HC3         = 103;
        public const int SM_HC2         = 106;
        public const int SM_HC4         = 107;
    }
}
