namespace GALRAVIO.Device
{
    public enum UnitConversionType
    {
        /// <summary>
        /// Values 0 and 1 are explicit, so they can be stored or compared as ints.
        /// </summary>
        Standard = 0,
        User = 1,
        /// <summary>
        /// The direction of a function conversion (GalravioUtility.FunctionConversion): to the device's
        /// internal unit, or from it.
        /// </summary>
        TO_INERNAL_UNIT = 2,
        FROM_INTERNAL_UNIT = 3,
        /// <summary>
        /// The density conversion the sensor simulation screen asks for (GalravioUtility.FunctionConversion).
        /// </summary>
        Density = 4
    }
}
