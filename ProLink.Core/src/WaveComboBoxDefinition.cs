/*
 * Adds an autoWrite flag to a wave combo box definition, false unless configured.
 */
using System;
using ProLink.Core.Configuration;
namespace ProLink.Core
{
    [System.Serializable]
    public class WaveComboBoxDefinition : WaveControlDefinition
    {
        #region Attribute

       
       
        /// <summary>
        /// Defaults to false.
        /// </summary>
        private bool _autoWrite ;
        
      
        [ConfigXMLField("autoWrite")]
        public bool AutoWrite
        {
            get { return _autoWrite; }
           
            set { _autoWrite = value; }
        }     

        #endregion  Attribute
    }
}
