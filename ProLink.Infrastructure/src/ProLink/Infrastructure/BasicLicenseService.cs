/*
 * Sets up licensing for the Basic product on top of the License base class. The constructor sets
 * the license file name and path, the keys, a number for each option and a 30-day trial.
 * Initialize fills the message-box button captions from resources, then resets Options to buffer
 * monitoring only, marks the license as held and rebuilds the license name list. IsLicensed
 * returns true without reading the license file.
 */
using Unity;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.MessageBox;

namespace ProLink.Infrastructure
{
    public class BasicLicenseService : License, ILicenseService
    {
        private readonly IResourceProvider _ResourceProvider;

        protected override void UpdateLicenseList()
        {
            // Runs the base update before adding, so the two Basic names come after whatever the
            // base puts in the list.
            base.UpdateLicenseList();
            LicenseList.Add("Basic");
            LicenseList.Add("BasicStandard");
        }

        public BasicLicenseService(IUnityContainer container)
            : base(container)
        {
            ProductType = ProductTypes.Basic;
            // Initialize checks this for null and skips the button captions if it is missing.
            _ResourceProvider = _Container.Resolve<IResourceProvider>();
            _LicenseFileName = "PL3BASIC.LIC";
            _MasterKey = "BASIC_MASTER_KEY_PLACEHOLDER";
            _UserKey = "BASIC_USER_KEY_PLACEHOLDER";
            // The path is built from the file name, so the name must be assigned first.
            _LicenseFilePath = ProLinkPath.GetAbsoultePath(_LicenseFileName);
            OptionDictionary[LicenseOptions.BufferMonitor] = 1;
            OptionDictionary[LicenseOptions.Recording] = 2;
            _TrialLicensePeriod = 30;
        }

        public override bool Initialize()
        {
            if (_ResourceProvider != null)
            {
                ProLinkMessageBoxButton.btn_Apply = _ResourceProvider.GetString("Apply");
                ProLinkMessageBoxButton.btn_Cancel = _ResourceProvider.GetString("Cancel");
                ProLinkMessageBoxButton.btn_Discard = _ResourceProvider.GetString("Discard");
                ProLinkMessageBoxButton.btn_No = _ResourceProvider.GetString("No");
                ProLinkMessageBoxButton.btn_OK = _ResourceProvider.GetString("ok");
                ProLinkMessageBoxButton.btn_Yes = _ResourceProvider.GetString("Yes");
                ProLinkMessageBoxButton.btn_Abort = _ResourceProvider.GetString("Abort");
                ProLinkMessageBoxButton.btn_Continue = _ResourceProvider.GetString("Continue");
            }

            if (Options != null)
            {
                // Clearing first means each call leaves BufferMonitor as the only option.
                Options.Clear();
                LicenseType = LicenseTypes.IsLicensed;
                Options.Add(LicenseOptions.BufferMonitor);
                UpdateLicenseList();
            }
            return true;
        }

        public override bool IsLicensed()
        {
            return true;
        }

    }
}
