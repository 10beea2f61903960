using System.Runtime.CompilerServices;

namespace ProLink.Controls
{
    /// <summary>
    /// A variable chosen for logging; Name identifies it and Label is shown.
    /// </summary>
    public class LogVariableModel
    {
        #region Private Members
   
        /// <summary>
        /// This is the key in LogVariableModelList.
        /// </summary>
        private string _Name;
        private string _Label;
        #endregion

        #region Constructor
        #endregion

        #region Properties

     
        /// <summary>
        /// Gets or sets the Name.
        /// </summary>
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        /// <summary>
        /// Gets or sets the Label.
        /// </summary>
        public string Label
        {
            get { return _Label; }
            set { _Label = value; }
        }
        #endregion
    }
}
