/*
 * Carries four independent bool flags and one text result as plain mutable state, with no
 * validation or change notification; the flags start false.
 */
namespace ProLink.Core
{
    public class RunMVFieldReferencePoint
    {
        private bool _IsMVFieldReferencePoint;
        private bool _IsMVFieldReferencePointSuccess;
        private bool _IsNextClickedFRP;
        /// <summary>
        /// Starts as an empty string rather than null, so readers can use it before any result is
        /// assigned.
        /// </summary>
        private string _FRPResult = string.Empty;
        private bool _IsPoppedUp;

        public bool IsNextClickedFRP
        {
            get { return _IsNextClickedFRP; }
            set { _IsNextClickedFRP = value; }
        }
        public bool IsMVFieldReferencePoint
        {
            get { return _IsMVFieldReferencePoint; }
            set { _IsMVFieldReferencePoint = value; }
        }

      

        public bool IsMVFieldReferencePointSuccess
        {
            get { return _IsMVFieldReferencePointSuccess; }
            set { _IsMVFieldReferencePointSuccess = value; }
        }

        public bool IsPoppedUp
        {
            get { return _IsPoppedUp; }
            set { _IsPoppedUp = value; }
        }

        public string FRPResult
        {
            get { return _FRPResult; }
            set { _FRPResult = value; }
        }
    }
}
