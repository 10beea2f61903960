/*
 * Defines SwipeRightEventHandler, a delegate that takes no arguments and returns nothing.
 */
namespace Prolink.Shell.Connection.Controls
{
    public delegate void SwipeRightEventHandler();
}
