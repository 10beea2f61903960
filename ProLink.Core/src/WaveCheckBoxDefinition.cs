using System;
using ProLink.Core.Configuration;
namespace ProLink.Core
{
    [System.Serializable]
    public class WaveCheckBoxDefinition : WaveControlDefinition
    {
        #region Attribute

        private bool _checked;

        /// <summary>
        /// Used to determine whether the default check status has been modified
        /// </summary>
       public bool isChecked = false;
        [ConfigXMLField("checked")]
        public bool Checked
        {
            get { return _checked; }
            // The flag is set even when the value written equals the current one.
            set { _checked = value; isChecked = true; }
        }

        #endregion  Attribute
    }
}
