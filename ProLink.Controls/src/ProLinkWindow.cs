/*
 * Base WPF window that takes its icon from application resources and, once initialized, makes a
 * container-registered shell window its owner; the container constructor runs the parameterless
 * one first.
 */
namespace ProLink.Controls
{
    using ProLink.Core;
    using ProLink.Infrastructure;
    using NLog;
    using System;
    using System.Windows;
    using System.Windows.Media;
    using Unity;


    public class ProLinkWindow : Window
    {
        protected IUnityContainer _Container;
        protected IResourceProvider _ResourceProvider;
        readonly Logger log = LogManager.GetCurrentClassLogger();

        public ProLinkWindow()
        {           
            SetIcon();
            Initialized += ProLinkWindow_Initialized;
            ShowInTaskbar = false;
        }

        /// <summary>
        /// Reads _Container only when Initialized fires, so with no container the null-conditional
        /// gives null and no owner is set; a failed resolve is logged, not rethrown.
        /// </summary>
        void ProLinkWindow_Initialized(object sender, EventArgs e)
        {
            try
            {
                Window shell = _Container?.Resolve(typeof(Window), "Shell") as Window;
                if (shell != null) Owner = shell;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }            
        }

        #region Private Methods

        private void SetIcon()
        {
            try
            {
                Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception ex)
            {
                log.Error("Exception Captured", ex);
            }
        }

        #endregion

        /// <summary>
        /// Chaining to this() sets the icon and Initialized handler before _Container is assigned.
        /// </summary>
        public ProLinkWindow(IUnityContainer container) : this()
        {
            _Container = container;
            _ResourceProvider = _Container.Resolve<IResourceProvider>();
        }
    }
}
