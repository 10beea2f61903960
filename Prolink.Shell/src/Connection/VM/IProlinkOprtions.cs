/*
 * Declares a settable bundle of title text with container, resource and license services.
 */
using ProLink.Core;

namespace Prolink.Shell.Connection.VM
{
    public interface IProLinkOprtions
    {
        string TitleText { get; set; }

        IProLinkContainer Container { get; set; }

        IResourceProvider ResourceProvider { get; set; }

        ILicenseService LicenseService { get; set; }
    }
}
