namespace ProLink.Core
{
    /// <summary>
    /// The IResourceEditor interface defines the mechanism to change the values of localized strings,
    /// that is the strings presented to the user.
    /// </summary>
    public interface IResourceEditor
    {
        /// <summary>
        /// Sets the localized string (the user-presented) text for this element. The id
        /// of this element will have been set using the "Id" field.
        /// </summary>
        /// <param name="key"></param>
        /// <param name="text"></param>
        void SetString(string key, string text);

        /// <summary>
        /// Saves the set strings so subsequent calls will present the updated text.
        /// </summary>
        void Save();
      
    }
}
