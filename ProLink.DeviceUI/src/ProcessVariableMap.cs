namespace ProLink.DeviceUI
{
    /// <summary>
    /// Defines a mapping of a process variable to its code.
    /// </summary>
    public class ProcessVariableMap
    {
        /// <summary>
        /// Gets and sets the variable name.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets and sets the variable Label.
        /// </summary>
        public string Label { get; set; }

        /// <summary>
        /// Gets and sets the PVCode.
        /// </summary>
        public int PVCode { get; set; }

    }
}
