/*
 * Carries two independent flags, one for a baseline run and one for an export, both false until
 * set, with no change notification.
 */
namespace ProLink.Core
{
    public class RunMVFieldBaseLine
    {
        private bool _ISMVFieldBaseLineRun;
        private bool _ISMVExported;

        public bool ISMVFieldBaseLineRun
        {
            get { return _ISMVFieldBaseLineRun; }
            set { _ISMVFieldBaseLineRun = value; }
        }

        public bool ISMVExported
        {
            get { return _ISMVExported; }
            set { _ISMVExported = value; }
        }
    }
}
