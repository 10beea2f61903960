/*
 * Configures the basic edition's license. The constructor sets the license file, keys, option
 * numbering and a 30-day trial. Initialize later sets message box button captions from resources,
 * resets the active options to TabuleDivider alone and refreshes the license name list. The
 * licensing state these members fill in lives in the License base class.
 */
using System.Text;
using IxleRia.Core;
using Microsoft.Practices.Unity;
using IxleRia.Core.Util;
using IxleRia.MessageBox;

namespace IxleRia.Infrastructure
{
    public class BasicLicenseService : License, ILicenseService
    {
        IResourceProvider _ResourceProvider;
        /// <summary>
        /// Keeps the base class's names first, then appends the two basic edition names.
        /// </summary>
        protected override void UpdateLicenseList()
        {
            base.UpdateLicenseList();
            LicenseList.Add("Basic");
            LicenseList.Add("BasicStandard");
        }
        public BasicLicenseService(IUnityContainer container)
            : base(container)
        {
            ProductType = ProductTypes.Basic;
            // Resolved once here so that Initialize can read the captions later; Initialize skips
            // the captions when this is null.
            _ResourceProvider = _Container.Resolve<IResourceProvider>();

            _LicenseFileName = "PL3BASIC.LIC";
            _MasterKey = "<CRYPKEY_MASTER_KEY>";
            _UserKey = "<CRYPKEY_USER_KEY>";
            // Built from _LicenseFileName, so the file name must be assigned before this line.
            _LicenseFilePath = IxleRiaPath.GetAbsoultePath(_LicenseFileName);
            OptionDictionary[LicenseOptions.TabuleDivider] = 1; // SchemaView > TabuleDivider
            OptionDictionary[LicenseOptions.Setting] = 2; // SchemaView > Setting

            _TrialLicensePeriod = 30;

            
        }

        public override bool Initialize()
        {
            // 정상적으로 가져왔을 경우 적용
            if (_ResourceProvider != null)
            {
                IxleRiaMessageBoxButton.btn_Apply = _ResourceProvider.GetString("Apply");
                IxleRiaMessageBoxButton.btn_Cancel = _ResourceProvider.GetString("Cancel");
                IxleRiaMessageBoxButton.btn_Discard = _ResourceProvider.GetString("Discard");
                IxleRiaMessageBoxButton.btn_No = _ResourceProvider.GetString("No");
                IxleRiaMessageBoxButton.btn_OK = _ResourceProvider.GetString("ok");
                IxleRiaMessageBoxButton.btn_Yes = _ResourceProvider.GetString("Yes");
            }
 


            // When there is no Options collection, neither the license type nor the license list
            // is touched, yet Initialize still returns true.
            if (Options != null)
            {
                Options.Clear();
                LicenseType = LicenseTypes.Basic;

                // Only TabuleDivider is enabled, although Setting is also numbered in
                // OptionDictionary.
                Options.Add(LicenseOptions.TabuleDivider);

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
