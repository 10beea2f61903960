/*
 * Observer that is handed log session status as a LogSessionStatusCode value.
 */
namespace ProLink.Controls
{
    public interface ILogSessionObserver
    {
        void UpdateStatus(LogSessionStatusCode status);
    }
}
