/*
 * Fills a support panel with localized headings and a sentence that carries two clickable mail
 * links. Initialize sets the data context to a NationsViewModel built from the device's resource
 * provider and subscribes the Loaded handler. On each load, that handler reads captions from the
 * context's resource provider and splices the links between fragments of a template string.
 * Clicking a link passes its mailto URI to the shell, and any exception is logged instead of being
 * thrown.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Navigation;
using ProLink.Controls;
using ProLink.Core;
using System.Diagnostics;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// 简介：技术支持界面显示类<br />
    /// </summary>
    public partial class MCAssistanceWnd : ProLinkWidgetControl
    {
        private IResourceProvider resourceProvider;

        public MCAssistanceWnd()
        {
            InitializeComponent();
        }
        public override void Initialize()
        {
            base.Initialize();
            // Texts are filled on Loaded rather than here, so the handler runs again each time the
            // control is loaded.
            this.Loaded += new RoutedEventHandler(LicenseView_Loaded);
            resourceProvider = Context.Device.ResourceProvider;

            // When no provider is available, DataContext stays unset and the region lists bind to
            // nothing.
            if (resourceProvider != null)
            {
                this.DataContext = new NationsViewModel(resourceProvider);
            }

        }

        private void LicenseView_Loaded(object sender, RoutedEventArgs e)
        {
            ServiceTxt.Text = Context.ResourceProvider.GetString("VelledexFlowCustTxt");
            TelephoneTxt.Text = Context.ResourceProvider.GetString("TelephoneTxt");
            EmailTxt.Text = Context.ResourceProvider.GetString("EmailTxt");

            NorthSouthAmericaTxt.Text = Context.ResourceProvider.GetString("NorthSouthAmerica");
            EuropeMiddleEastTxt.Text = Context.ResourceProvider.GetString("EuropeMiddleEast");
            AsiaPacificTxt.Text = Context.ResourceProvider.GetString("AsiaPacific");

            //邮件地址，需要增加超链接

            string eNorth = "support@vendor.example";
            string eAp = "ap.support@vendor.example";
            Hyperlink North = new Hyperlink();
            North.NavigateUri = new Uri("mailto:" + eNorth);
            North.Inlines.Add(eNorth);
            North.RequestNavigate += HelpLink_RequestNavigate;
            Hyperlink Ap = new Hyperlink();
            Ap.NavigateUri = new Uri("mailto:" + eAp);
            Ap.Inlines.Add(eAp);
            Ap.RequestNavigate += HelpLink_RequestNavigate;

            // Splitting on both placeholders turns a template such as "Write to {0} or {1}." into
            // ["Write to ", " or ", "."]. Only the first two pieces are used. A template with no
            // placeholder yields one piece, and str[1] then throws.
            string[] str = Context.ResourceProvider.GetString("ProLinkAssistanceHelp").Split(new string[] { "{0}", "{1}" }, StringSplitOptions.None);
            // Clearing first stops a repeated Loaded event from appending a second copy of the
            // sentence.
            EmailDescTxt.Inlines.Clear();
            EmailDescTxt.Inlines.Add(str[0]);
            EmailDescTxt.Inlines.Add(North);
            EmailDescTxt.Inlines.Add(str[1]);
            EmailDescTxt.Inlines.Add(Ap);
        }

        private void HelpLink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                // The mailto URI is opened by the system's default handler. Handled is set only
                // when the start succeeds.
                Process.Start(new ProcessStartInfo(((Hyperlink)sender).NavigateUri.ToString()));
                e.Handled = true;
            }
            catch (Exception ex)
            {
                log.Error<Exception>("Exception Captured", ex);
            }
        }

        /// <summary>
        /// Logger named after this class, used by the link handler.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
