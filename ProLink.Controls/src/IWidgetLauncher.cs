using System;
using ProLink.Core;
using ProLink.Core.UI;
using Unity;



namespace ProLink.Controls
{
    /// <summary>
    /// Places widgets on a device page by name. Disposing the launcher releases the widgets it
    /// created.
    /// </summary>
    public interface IWidgetLauncher: IDisposable
    {
        /// <summary>
        /// The device context
        /// </summary>
        IDeviceContext Context { get; set; }

        /// <summary>
        /// Launches the specified widget
        /// </summary>
        /// <param name="widgetName">Name of the widget to launch</param>
        void Launch(String widgetName);

        /// <summary>
        /// Same launch as the name-only overload, but with an explicit definition to use.
        /// </summary>
        void Launch(String widgetName, WidgetDefinition widgetDefinition);

        /// <summary>
        /// Removes a given widget from the page
        /// </summary>
        /// <param name="widgetName">Name of widget to remove</param>
        void Remove(String widgetName);
        
        /// <summary>
        /// Removes all widgets
        /// </summary>
        void RemoveAll();

        /// <summary>
        /// Widgets are resolved from this container.
        /// </summary>
        IUnityContainer Container { get; set; }

    }
}
