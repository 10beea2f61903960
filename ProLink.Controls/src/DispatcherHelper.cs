namespace ProLink.Controls
{
    using System.Windows.Threading;

    /// <summary>
    /// Lets the UI thread handle the messages waiting in its queue (layout, rendering, input) while a long
    /// operation runs on it.
    /// </summary>
    public static class DispatcherHelper
    {
        public static void DoEvents()
        {
            DispatcherFrame frame = new DispatcherFrame();
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(f =>
            {
                ((DispatcherFrame)f).Continue = false;
                return null;
            }), frame);
            Dispatcher.PushFrame(frame);
        }
    }
}
