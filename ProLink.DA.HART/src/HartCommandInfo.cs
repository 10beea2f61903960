/*
 * Carries a command name and a read-only flag for a HART command. The parameterless constructor
 * leaves the name null and the flag false. The other two constructors reject a null or empty name
 * through Guard, but the property setters accept any value, so the name check holds only for
 * objects built by those constructors.
 */
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class HartCommandInfo
    {
        #region Data

        private string _commandName;

        private bool _isReadOnly;

       

        #endregion

        #region Methods

        public string CommandName
        {
            get { return _commandName; }
            set { _commandName = value; }
        }

        public bool IsReadOnly
        {
            get { return _isReadOnly; }
            set { _isReadOnly = value; }
        }

       
        public HartCommandInfo()
        {

        }



        public HartCommandInfo(string commandName)
        {
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            _commandName = commandName;
           
        }

        public HartCommandInfo(string commandName, bool isReadOnly)
        {
            Guard.StringNotNullOrEmpty(commandName, "commandName");
            _commandName = commandName;
            _isReadOnly = isReadOnly;
           
        }

        #endregion
    }
}
