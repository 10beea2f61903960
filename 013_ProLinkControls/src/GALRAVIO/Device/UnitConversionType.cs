namespace GALRAVIO.Device
{
    public enum UnitConversionType
    {
        /// <summary>
        /// Values 0 and 1 are explicit, so they can be stored or compared as ints.
        /// </summary>
        Standard = 0,
        User = 1
    }
}
