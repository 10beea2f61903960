using System;
using System.Threading.Tasks;

namespace ProLink.Core
{
    /// <summary>
    /// Passes navigation and file dialog requests on to handlers attached to the events, usually on
    /// the platform side.
    /// </summary>
    public class FileExplorerNavigation : IFileExplorerNavigation
    {
        public delegate Task NavigateDelegate(string path, bool ishyperlink);
        public delegate Task<string> ShowDialogDelegate(string filePath, string fileExtenstion, bool isSave);

        public event ShowDialogDelegate ShowDialog;
        public event NavigateDelegate Navigate;

        private bool _IsPathClicked = false;

        /// <summary>
        /// The flag drops a second request while one navigation is still running. It is not
        /// thread-safe. If the handler throws, the exception is dropped and the flag is cleared.
        /// </summary>
        public async void NavigateToPath(string path, bool ishyperlink)
        {
            if (_IsPathClicked)
                return;
            _IsPathClicked = true;
            try
            {
                // If no handler is attached, the call finishes at once using the completed task.
                await (Navigate?.Invoke(path, ishyperlink) ?? Task.CompletedTask);
            }
            catch (Exception)
            {
            }
            finally
            {
                _IsPathClicked = false;
            }
        }

        public async Task<string> Show(string filePath, string fileExtenstion, bool isSave)
        {
            // Throws NullReferenceException when no ShowDialog handler is attached. With several
            // handlers attached, only the last one's result is awaited.
            return await ShowDialog.Invoke(filePath, fileExtenstion, isSave);
        }
    }
}
