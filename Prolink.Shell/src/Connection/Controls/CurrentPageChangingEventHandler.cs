/*
 * Defines CurrentPageChangingEventHandler, a delegate that takes no arguments and returns nothing.
 */
namespace Prolink.Shell.Connection.Controls
{
    public delegate void CurrentPageChangingEventHandler();
}
