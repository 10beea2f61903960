/*
 * Holds a command name and an integer priority for one parameter entry. Both are plain read-write
 * properties with no validation, and an unset priority is 0.
 */
namespace ProLink.DA.HART
{
    public class HartParamInfo
    {
        #region Data

        private string _commandName;

      
        private int _priority;

        #endregion
         #region Methods

        public string CommandName
        {
            get { return _commandName; }
            set { _commandName = value; }
        }

      

        public int Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }

        #endregion
    }
}
