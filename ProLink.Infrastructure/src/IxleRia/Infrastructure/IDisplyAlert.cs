/*
 * Declares the alert contract: five Show overloads that add a title and then one to three button
 * labels, each taking a MessageBoxImage and an isHtmlString flag that defaults to true, and
 * returning Task<string>.
 */
using IxleRia.MessageBox;
using System.Threading.Tasks;

namespace IxleRia.Infrastructure
{
    public interface IDisplyAlert
    {
        Task<string> Show(string message, MessageBoxImage imageType, bool isHtmlString = true);
        Task<string> Show(string message, string title, MessageBoxImage imageType, bool isHtmlString = true);
        Task<string> Show(string message, string title, string button, MessageBoxImage imageType, bool isHtmlString = true);
        Task<string> Show(string message, string title, string button, string button2, MessageBoxImage imageType, bool isHtmlString = true);
        Task<string> Show(string message, string title, string button, string button2, string button3, MessageBoxImage imageType, bool isHtmlString = true);
        /// <summary>
        /// This returns void rather than a Task, so a caller cannot await the loading indicator
        /// appearing.
        /// </summary>
        void ShowLoading(string v);
        void HideLoading(bool closeAllAlerts = false);
    }
}
