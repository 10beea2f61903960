namespace ProLink.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Markup;

    /// <summary>
    /// Provides the assigned value unchanged.
    /// </summary>
    public class ResourceKey : MarkupExtension
    {
        /// <summary>
        /// The value to provide.
        /// </summary>
        /// <value>The value to provide.</value>
        public object Value { get; set; }

        /// <summary>
        /// Returns an object that is provided as the value of the target
        /// property for this markup extension.
        /// </summary>
        /// <param name="serviceProvider">A service provider helper that can provide services for the markup extension.</param>
        /// <returns>
        /// The object value to set on the property where the extension is applied.
        /// </returns>
        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The service provider is ignored, so the markup yields Value exactly as set,
            // including null when Value was never assigned.
            return Value;
        }
    }
}
