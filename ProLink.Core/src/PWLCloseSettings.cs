/*
 * Holds a single success flag, false until set, without notification.
 */
namespace ProLink.Core
{
    public class PWLCloseSettings
    {
        private bool _ISSuccessfull;

        public bool ISSuccessfull
        {
            get { return _ISSuccessfull; }
            set { _ISSuccessfull = value; }
        }
    }
}
