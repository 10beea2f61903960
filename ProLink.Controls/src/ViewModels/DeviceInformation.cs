using ProLink.Core.Client;

namespace ProLink.Controls.ViewModels
{
    /// <summary>
    /// Defines a class for holding Device Connection information
    /// </summary>
    public class DeviceInformation
    {
        /// <summary>
        /// Gets or sets the Id.
        /// </summary>
        /// <value>The Id.</value>
        public ClientNDDADevice Id { get; set; }
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>The name.</value>
        public string Name { get; set; }
    }
}
