using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Microsoft.Practices.Composite.Events;
using ProLink.Core;
using ProLink.Core.Client;
using Unity;

namespace ProLink.Infrastructure
{
    /// <summary>
    /// Base of the edition licence services. An edition sets its product type, licence file (under
    /// ProLinkPath), keys, option slots and trial days. A licence is granted only by a site key that the
    /// licensing library validates; that library is not part of this program, so no site key is accepted,
    /// and the licence file only tells when the trial began (its first line, yyyy-MM-dd), from which the
    /// days used and remaining are counted. Without a licence the state is None and IsLicensed is false.
    /// </summary>
    public abstract class License
    {
        protected readonly IUnityContainer _Container;
        protected string _LicenseFileName;
        protected string _LicenseFilePath;
        protected string _MasterKey;
        protected string _UserKey;
        protected int _TrialLicensePeriod;

        /// <summary>
        /// The slot of each option of the edition in a licence.
        /// </summary>
        protected readonly Dictionary<LicenseOptions, int> OptionDictionary = new Dictionary<LicenseOptions, int>();

        /// <summary>
        /// The names IsValid matches: the licensed options, and the edition's own names added by
        /// UpdateLicenseList overrides.
        /// </summary>
        protected readonly List<string> LicenseList = new List<string>();

        protected License(IUnityContainer container)
        {
            _Container = container;
            Options = new List<LicenseOptions>();
        }

        public ProductTypes ProductType { get; protected set; }
        public LicenseTypes LicenseType { get; protected set; }
        public int LicenseCount { get; protected set; }
        public string SiteCode { get; protected set; }
        public List<LicenseOptions> Options { get; protected set; }
        public string LicenseFileName { get { return _LicenseFileName; } }
        public int? NumberAllowed { get; protected set; }
        public int? NumberUsed { get; protected set; }
        public int? NumberRemaining { get; protected set; }
        public int ErrorCode { get; protected set; }
        public string ErrorMessage { get; protected set; }

        protected virtual void UpdateLicenseList()
        {
            LicenseList.Clear();
            foreach (LicenseOptions option in Options)
            {
                LicenseList.Add(option.ToString());
            }
        }

        public virtual bool Initialize()
        {
            InitializeLicenseCheck();
            UpdateLicenseList();
            return IsLicensed();
        }

        public virtual bool IsLicensed()
        {
            return LicenseType != LicenseTypes.None;
        }

        /// <summary>
        /// Reads the licence file: no file, or a trial past its days, leaves the state None with the reason in
        /// ErrorCode and ErrorMessage; the days of the trial are counted into NumberAllowed, NumberUsed and
        /// NumberRemaining.
        /// </summary>
        public void InitializeLicenseCheck()
        {
            LicenseType = LicenseTypes.None;
            Options.Clear();
            NumberAllowed = _TrialLicensePeriod;
            NumberUsed = null;
            NumberRemaining = null;
            ErrorCode = (int)LicenseErrorCodes.EASY_LICENSE_NOT_AVAILABLE;

            if (!File.Exists(_LicenseFilePath))
            {
                ErrorMessage = "No licence file " + _LicenseFilePath;
                return;
            }

            DateTime trialStart;
            string[] lines = File.ReadAllLines(_LicenseFilePath);
            if (lines.Length == 0 || !DateTime.TryParseExact(lines[0].Trim(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out trialStart))
            {
                ErrorMessage = "The licence file " + _LicenseFilePath + " holds no trial start";
                return;
            }

            NumberUsed = (DateTime.Today - trialStart.Date).Days;
            NumberRemaining = Math.Max(0, _TrialLicensePeriod - NumberUsed.Value);
            ErrorMessage = NumberRemaining == 0
                ? "The trial of " + _TrialLicensePeriod + " days has expired"
                : "No site key has been validated";
        }

        /// <summary>
        /// Site keys are validated by the licensing library, which this program does not hold: none is
        /// accepted.
        /// </summary>
        public bool ValidateSiteKey(string siteKey)
        {
            ErrorCode = (int)LicenseErrorCodes.SITE_KEY_ENCRYP_FAIL;
            ErrorMessage = "Site keys cannot be validated without the licensing library";
            return false;
        }

        public void KillLicense()
        {
            LicenseType = LicenseTypes.None;
            Options.Clear();
            UpdateLicenseList();
            ErrorCode = (int)LicenseErrorCodes.KILL_CODE_OK;
        }

        /// <summary>
        /// Evaluates an expression of names joined by And, Or and Not (as in a licensedIf attribute) against
        /// LicenseList.
        /// </summary>
        public bool IsValid(string expression)
        {
            if (string.IsNullOrWhiteSpace(expression))
            {
                return false;
            }

            var operations = new Stack<string>();
            var conditions = new Stack<bool>();
            foreach (string token in new ExpressionParser(expression).PrefixArray)
            {
                if (token == "And" || token == "Or" || token == "Not")
                {
                    operations.Push(token);
                }
                else if (operations.Count > 0 && operations.Peek() == "Not")
                {
                    operations.Pop();
                    conditions.Push(!LicenseList.Contains(token));
                }
                else
                {
                    conditions.Push(LicenseList.Contains(token));
                }
            }

            while (operations.Count > 0)
            {
                string operation = operations.Pop();
                bool right = conditions.Pop();
                if (operation == "Not")
                {
                    conditions.Push(!right);
                    continue;
                }
                bool left = conditions.Pop();
                conditions.Push(operation == "And" ? left && right : left || right);
            }
            return conditions.Pop();
        }

        /// <summary>
        /// Hands an expiry code on to LicenseExpiryCheck subscribers.
        /// </summary>
        public void LicenseExpireUpdate(int code)
        {
            ErrorCode = code;
            _Container.Resolve<IEventAggregator>().GetEvent<LicenseExpiryCheck>().Publish(code);
        }

        /// <summary>
        /// Moving a licence between computers is done by the licensing library: these report failure.
        /// </summary>
        public bool DirectoryTransfer(string folderPath)
        {
            return TransferFailed();
        }

        public bool TransferIntoComputer(string folderPath)
        {
            return TransferFailed();
        }

        public bool TransferOutofComputer(string folderPath)
        {
            return TransferFailed();
        }

        private bool TransferFailed()
        {
            ErrorMessage = "Licences cannot be transferred without the licensing library";
            return false;
        }

        public void Close()
        {
        }
    }
}
