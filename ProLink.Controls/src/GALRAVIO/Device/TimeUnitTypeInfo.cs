/*
 * Members take 0 to 3 in declared order, so MILLISECONDS is the default value.
 */
namespace GALRAVIO.Device
{
    public enum TimeUnitTypeInfo
    {
        MILLISECONDS,
        SECONDS,
        MINUTES,
        HOURS
    };
}
