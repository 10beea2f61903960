/*
 * Holds a static Init method whose empty body does nothing when called.
 */
namespace Prolink.Shell.Connection
{
    public class Initialize
    {
        public static void Init()
        {
        }
    }
}
