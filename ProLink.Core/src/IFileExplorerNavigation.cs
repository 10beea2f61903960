/*
 * A contract for navigating to a path and for showing a dialog that asynchronously returns a
 * string, given a file path, an extension and a save flag.
 */
using System.Threading.Tasks;

namespace ProLink.Core
{
    public interface IFileExplorerNavigation
    {
        void NavigateToPath(string path, bool ishyperlink);

        System.Threading.Tasks.Task<string> Show(string filePath, string fileExtenstion, bool isSave);
    }
}
