/*
 * Provides an empty static entry point that does nothing when called.
 */
namespace ProLink.DeviceUI
{
    public static class InitializeDeviceUI
    {
        public static void InitialCall()
        {
        }
    }
}
