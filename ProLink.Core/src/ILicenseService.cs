/*
 * Contract for a licence service. It reports the product edition, licence type, counts, site code
 * and enabled options. It validates site keys and expressions, and it moves licences to or from a
 * folder, alongside ErrorCode and ErrorMessage properties.
 */
using System;
using System.Collections.Generic;

namespace ProLink.Core
{    
    public interface ILicenseService
    {
        ProductTypes ProductType { get; }
        LicenseTypes LicenseType { get; }

        int LicenseCount { get; }
        string SiteCode { get; }
        List<LicenseOptions> Options { get; }
        string LicenseFileName { get; }

        /// <summary>
        /// These three are nullable, so a licence without counts can report null instead of zero.
        /// </summary>
        int? NumberAllowed { get; }
        int? NumberUsed { get; }
        int? NumberRemaining { get; }
        void KillLicense();
        bool ValidateSiteKey(String siteKey); 
        bool IsValid(string expression);       
        bool IsLicensed();
        void InitializeLicenseCheck();
        void LicenseExpireUpdate(int code);
        bool Initialize();
        bool DirectoryTransfer(string folderPath);
        bool TransferIntoComputer(string folderPath);
        bool TransferOutofComputer(string folderPath);
        int ErrorCode { get; }
        string ErrorMessage { get; }
        void Close();
    }
}
