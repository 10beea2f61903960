/*
 * Checks the license services the start uses. The basic service, resolved from the start's
 * container, is licensed as the basic edition with the buffer monitor option. It evaluates licence
 * expressions against that edition and option. The professional service refuses when it has no
 * licence file, when the trial has expired, and even during a running trial. Tests write the
 * professional licence file themselves, and Dispose deletes it after every test.
 */
using System;
using System.IO;
using ProLink.Core;
using ProLink.Core.Util;
using ProLink.Infrastructure;
using ProLink.MessageBox;
using Unity;
using Xunit;

namespace ProLink.Tests.Infrastructure
{
    public class LicenseServiceTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test and disposes it afterwards. A file written by
        /// one test is gone before the next, and File.Delete does nothing when the file is absent.
        /// </summary>
        private readonly string _ProfessionalFile = ProLinkPath.GetAbsoultePath("PLIIIC.LIC");

        public void Dispose()
        {
            File.Delete(_ProfessionalFile);
        }

        [Fact]
        public void StartService_WithoutLicenceFile_IsTheLicensedBasicEditionAndCaptionsTheMessageBox()
        {
            IUnityContainer container = StartRegistrations.Create();
            ILicenseService license = container.Resolve<ILicenseService>();

            // This precondition makes sure the basic edition below comes from having no licence
            // file.
            Assert.False(File.Exists(ProLinkPath.GetAbsoultePath(license.LicenseFileName)));
            Assert.True(license.IsLicensed());
            Assert.Equal(ProductTypes.Basic, license.ProductType);
            Assert.Equal(LicenseTypes.IsLicensed, license.LicenseType);
            Assert.Equal(new[] { LicenseOptions.BufferMonitor }, license.Options);
            // Once the start's container is built, the message box's cancel caption matches the
            // resource provider's "Cancel" string.
            Assert.Equal(container.Resolve<IResourceProvider>().GetString("Cancel"), ProLinkMessageBoxButton.btn_Cancel);
        }

        [Fact]
        public void IsValid_EvaluatesLicensedIfExpressionsAgainstTheEditionAndItsOptions()
        {
            ILicenseService license = StartRegistrations.Create().Resolve<ILicenseService>();

            // Expressions combine edition and option names with And, Or, Not and parentheses. "(
            // Basic Or Recording ) And VelledexService" is false because VelledexService is not
            // held, while "VelledexService Or Basic" holds through Basic.
            Assert.True(license.IsValid("BasicStandard"));
            Assert.False(license.IsValid("VelledexService"));
            Assert.True(license.IsValid("BufferMonitor And Not Recording"));
            Assert.True(license.IsValid("VelledexService Or Basic"));
            Assert.False(license.IsValid("( Basic Or Recording ) And VelledexService"));
            Assert.False(license.IsValid(""));
        }

        [Fact]
        public void Professional_WithoutLicenceFile_IsRefused()
        {
            var license = new ProfessionalLicenseService(StartRegistrations.Create());

            Assert.False(license.Initialize());
            Assert.False(license.IsLicensed());
            Assert.Equal(LicenseTypes.None, license.LicenseType);
            Assert.Empty(license.Options);
            Assert.Equal((int)LicenseErrorCodes.EASY_LICENSE_NOT_AVAILABLE, license.ErrorCode);
        }

        [Fact]
        public void Professional_ExpiredTrial_IsRefused_AndNoSiteKeyOrRunningTrialPassesEither()
        {
            var license = new ProfessionalLicenseService(StartRegistrations.Create());

            // The trial start is written as a yyyy-MM-dd date 8 days ago, so 8 days count as used
            // and none remain.
            File.WriteAllText(_ProfessionalFile, DateTime.Today.AddDays(-8).ToString("yyyy-MM-dd"));
            Assert.False(license.Initialize());
            Assert.Equal(8, license.NumberUsed);
            Assert.Equal(0, license.NumberRemaining);
            Assert.Contains("expired", license.ErrorMessage);

            // Two days used leaves 5, and the 8 used above leaves 0 rather than a negative count.
            File.WriteAllText(_ProfessionalFile, DateTime.Today.AddDays(-2).ToString("yyyy-MM-dd"));
            Assert.False(license.Initialize());
            Assert.Equal(5, license.NumberRemaining);
            // Initialize still fails with days remaining, and a made-up site key does not license
            // it either.
            Assert.False(license.ValidateSiteKey("0123-4567-89AB"));
            Assert.False(license.IsLicensed());
        }
    }
}
