/*
 * Gives four temperature units fixed integer codes, kept as explicit values.
 */
namespace ProLink.DeviceUI
{
    enum TempratureUnitCode
    {
        TU_CELSIUS = 32,
        TU_FAHRENHEIT = 33,
        TU_RANKINE = 34,
        TU_KELVIN = 35

    }
}
