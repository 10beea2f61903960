/*
 * Declares the version-check contract; CompareVersionRedo resolves to true when an update is
 * needed.
 */
using System.Threading.Tasks;

namespace Prolink.Shell
{
    public interface ICompareVersion
    {
        Task<bool> CompareVersionRedo();
    }
}
