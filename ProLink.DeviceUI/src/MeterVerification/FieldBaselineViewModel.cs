namespace ProLink.DeviceUI.MeterVerification
{
    using Unity;
    using ProLink.Core;
    using ProLink.Core.Client;
    using ProLink.Core.UI;
    using ProLink.DataEntityLibrary;

    /// <summary>
    /// View model for the field baseline wizard.
    /// </summary>
    internal class FieldBaselineViewModel
    {

        /// <summary>
        /// Initializes a new instance of the FieldBaselineViewModel class
        /// </summary>
        public FieldBaselineViewModel()
        {
           
        }

    }
}
