/*
 * Feature key values, each a distinct bit (1, 2, 4), so they combine with bitwise OR.
 */
namespace Pelvato.Device
{
    public enum RFFeatureKey : int
    {
        FK_SmartFluid = 1,
        FK_PressureCompensation = 2,
        FK_ElapsedTimeMeter = 4,
    }
}
