namespace ProLink.DeviceUI
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interface contains methods for DDCWrapper screens
    /// </summary>
    public interface IDDCScreen
    {
        /// <summary>
        /// Sets the screen variables.
        /// </summary>
        void SetScreenVariables();

        /// <summary>
        /// Gets the status control
        /// </summary>
        /// <returns>Returns custom control</returns>
        ItemsControl GetStatusControl();
    }    
}
