/*
 * Callback for logged device reads; record count and elapsed time arrive as strings, so callers
 * format them before the call.
 */
namespace ProLink.Controls
{
    public interface ILogDeviceReadCallbackListner
    {
        void LogDeviceDataCallback(LogVariableCollection logVariableCollection);
        void UpdateLogStatus(string recordCount, string  ellapseTime);

        
    }
}
