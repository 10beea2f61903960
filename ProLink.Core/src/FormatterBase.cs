namespace ProLink.Core
{
    using System;

    using ProLink.Core.UI;

    /// <summary>
    /// This is the base class for all formatters
    /// This class declares the ValueFormatter instance and derives all formatters from this class. 
    /// This class preserves important information that is accessible elsewhere. For example, this class declares the ValueFormatter instance 
    /// and because formatters are derived from this class they are guaranteed to have the same signature 
    /// which allows them to be assigned as IValueFormatters by casting.
    /// </summary>
    public class FormatterBase : IDisposable
    {
        /// <summary>
        /// Shared state for formatters; Context and Definition are set from outside after
        /// construction.
        /// </summary>
        public IDeviceContext Context { get; set; }
        public FormatterDefinition Definition { get; set; }

        protected FormatterBase()
        { }

        /// <summary>
        /// Initialize the device details if it is currently being communicated.
        /// </summary>
        public virtual void Initialize()
        { }
        #region Dispose

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Definition != null)
                {
                    // The formatter disposes its Definition but keeps the reference.
                    Definition.Dispose();
                }
            }
        }
        #endregion
    }
}
