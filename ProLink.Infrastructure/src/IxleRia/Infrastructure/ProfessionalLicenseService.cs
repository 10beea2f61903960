/*
 * Configures the professional edition's license through the License base class. It sets the
 * license file, keys, a 7-day trial and three numbered options, and adds its own two names to the
 * license list.
 */
using IxleRia.Core;
using Microsoft.Practices.Unity;
using IxleRia.Core.Util;

namespace IxleRia.Infrastructure
{
    public class ProfessionalLicenseService : License, ILicenseService
    {
        protected override void UpdateLicenseList()
        {
            base.UpdateLicenseList();
            LicenseList.Add("Professional");
            LicenseList.Add("ProfessionalStandard");
        }

        public ProfessionalLicenseService(IUnityContainer container) : base(container) 
        {
            ProductType = ProductTypes.Professional;
            _LicenseFileName = "PLIIIC.LIC";
            _MasterKey = "<CRYPKEY_MASTER_KEY>";
            _UserKey = "<CRYPKEY_USER_KEY>";
            // Derived from _LicenseFileName, so that must be set first.
            _LicenseFilePath = IxleRiaPath.GetAbsoultePath(_LicenseFileName);
            OptionDictionary[LicenseOptions.TabuleDivider] = 1;  // SchemaView > TabuleDivider
            // UserPolicy takes number 2 here, so Setting moves to 3, where the basic edition gives
            // it 2.
            OptionDictionary[LicenseOptions.UserPolicy] = 2; // SchemaView > Show User Policy Dlg Box
            OptionDictionary[LicenseOptions.Setting] = 3; // SchemaView > Setting
            _TrialLicensePeriod = 7;
        }

    }
}
