/*
 * Declares configuration element types: most add nothing to HartDataItemDefinition or
 * ElementDefinition and differ only by type, while HartCommandErrorDefinition maps four attributes
 * of an error entry to properties.
 */
using ProLink.Core.Configuration;

namespace ProLink.DA.HART
{
    public class ParameterGroupDefinition : ElementDefinition
    {

    }


    public class HartCommandItemTag : HartDataItemDefinition
    {        
    }

    public class HartReplyDefinition : HartDataItemDefinition
    {
    }

    public class HartRequestDefinition : HartDataItemDefinition
    {
    }

    public class HartExtensionReplyDefinition : HartDataItemDefinition
    {
    }

    public class HartExtensionRequestDefinition : HartDataItemDefinition
    {
    }

    public class HartParamDefinition  :HartDataItemDefinition
    {
    }

    public class HartStatusDefinition : HartDataItemDefinition
    {
    }

    /// <summary>
    /// Entries of a command's CommandStatus table, which HartCommand.Unpack looks up by response
    /// code; only ErrorMessageID is read there, as the status message.
    /// </summary>
    public class HartCommandErrorDefinition : HartDataItemDefinition
    {
        private int _hartErrorCode;
        private int _nDDAErrorCode;
        private string _errorMessageID;
        private string _errorClasification;

        /// <summary>
        /// Each ConfigXMLField name gives the configuration attribute the property is loaded from.
        /// </summary>
        [ConfigXMLField("hartErrorCode")]
        public int HartErrorCode
        {
            get { return _hartErrorCode; }
            set { _hartErrorCode = value; }
        }

        [ConfigXMLField("nDDAErrorCode")]
        public int NDDAErrorCode
        {
            get { return _nDDAErrorCode; }
            set { _nDDAErrorCode = value; }
        }

        [ConfigXMLField("errorMessageID")]
        public string ErrorMessageID
        {
            get { return _errorMessageID; }
            set { _errorMessageID = value; }
        }

        [ConfigXMLField("errorClasification")]
        public string ErrorClasification
        {
            get { return _errorClasification; }
            set { _errorClasification = value; }
        }     
    }
}
