/*
 * Members take 0 to 3 in order, so NONE is what an unset field holds.
 */
namespace GALRAVIO.Device
{
    public enum UnitConversionMethod
    {
        NONE,
        Scalar,
        Bias,
        Function
    }
}
