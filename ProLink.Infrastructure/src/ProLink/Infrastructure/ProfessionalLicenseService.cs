/*
 * Sets up licensing for the Professional product on the License base class: its license file and
 * path, keys, numbered options and a 7-day trial. The two Professional names are added after the
 * base entries in the license list.
 */
using ProLink.Core;
using ProLink.Core.Util;
using Unity;

namespace ProLink.Infrastructure
{
    public class ProfessionalLicenseService : License, ILicenseService
    {
        protected override void UpdateLicenseList()
        {
            base.UpdateLicenseList();
            LicenseList.Add("Professional");
            LicenseList.Add("ProfessionalStandard");
        }
        public ProfessionalLicenseService(IUnityContainer container)
            : base(container)
        {
            ProductType = ProductTypes.Professional;
            _LicenseFileName = "PLIIIC.LIC";
            _MasterKey = "PROFESSIONAL_MASTER_KEY_PLACEHOLDER";
            _UserKey = "PROFESSIONAL_USER_KEY_PLACEHOLDER";
            // The path is built from the file name, so the name must be assigned first.
            _LicenseFilePath = ProLinkPath.GetAbsoultePath(_LicenseFileName);
            OptionDictionary[LicenseOptions.BufferMonitor] = 1;
            OptionDictionary[LicenseOptions.DataTrending] = 2;
            OptionDictionary[LicenseOptions.Recording] = 3;
            _TrialLicensePeriod = 7;
        }
    }
}
