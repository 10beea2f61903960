namespace Prolink.Shell.Connection.Controls
{
    /// <summary>
    /// Position etc used by class.
    /// </summary>
    public enum TabPosition
    {
        /// <summary>
        /// The top
        /// </summary>
        Top,
        /// <summary>
        /// The bottom
        /// </summary>
        Bottom,
    }
}
