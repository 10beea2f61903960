/*
 * Contract for a view that is told whether connection succeeded and asked to close.
 */
namespace Connection.View
{
    public interface IGuidedConnection
    {
        void NotifyConnectionEstablished(bool isSucess);

        void WindowClose();
    }
}
