/*
 * Window that shows the running version and license type, with a link for checking for updates. On
 * load it resolves the resource provider and license service from the container, fills the labels
 * and sets the icon. Closing it by either path resets the check-for-update setting to "0".
 */
using NLog;
using Unity;
using System;
using System.Windows;
using System.Windows.Media;
using ProLink.Core;
using System.Reflection;
using System.Diagnostics;
using System.Windows.Documents;
using System.Windows.Navigation;

namespace ProLink.Controls
{
   /// <summary>
   /// Interaction logic for ProLinkCheckforSetupUpdates.xaml
   /// </summary>
   public partial class ProLinkCheckforSetupUpdates : Window
   {
      Logger log = LogManager.GetCurrentClassLogger();
      private IUnityContainer _container;
      private IResourceProvider ResourceProvider;
      private ILicenseService licenseService;

      public ProLinkCheckforSetupUpdates(IUnityContainer container)
      {
         InitializeComponent();
         _container = container;         
         Loaded += ProLinkCheckforUpdates_Loaded;
      }

      /// <summary>
      /// Labels are filled only if the resource provider resolves, since ApplyLabels uses it
      /// without a null check.
      /// </summary>
      private void ProLinkCheckforUpdates_Loaded(object sender, RoutedEventArgs e)
      {
         if (_container != null)
         {
            ResourceProvider = _container.Resolve<IResourceProvider>();
            licenseService = licenseService = _container.Resolve<ILicenseService>();
         }

         if (ResourceProvider != null)
         {
            ApplyLabels();
         }

         try
         {
            Icon = Application.Current.FindResource("ApplicationIcon") as ImageSource;
         }
         catch (Exception ex)
         {
            log.Error("Error occurred while loading Icon", ex);
         }
      }

      private void ApplyLabels()
      {
         Version version = Assembly.GetEntryAssembly().GetName().Version;
         // Stays null without a license service; concatenating null gives an empty string, so no
         // license text appears.
         string licenseType = null;
         if (licenseService != null)
         {
            if (licenseService.IsLicensed())
            {
               licenseType += " ";
               licenseType += ResourceProvider.GetString(licenseService.ProductType.ToString());
            }
            else
            {
               licenseType += " ";
               licenseType += ResourceProvider.GetString("NoLicense");
            }
         }
         string buildLabel = string.Format(ResourceProvider.GetString("BuildNumber"), version.Build, version.Revision);
         string m_ProcessVizCheckForUpdates = string.Format(ResourceProvider.GetString("CheckforCurrentVersion") + "\r\n" + ResourceProvider.GetString("ProLinkIII") + " v"
                   + version.Major.ToString() + "." + version.Minor.ToString() + licenseType + " " + buildLabel);         
         txtInfo.Text = m_ProcessVizCheckForUpdates;
         txtWarningMsg.Text = ResourceProvider.GetString("ChkforUpdateMsg");
         this.hyplinkcheckforupdates.Inlines.Add("https://www.vendor.example/ProLink");
         btnCancel.Content = ResourceProvider.GetString("ChkforUpdateClose");
         Title = ResourceProvider.GetString("CheckForUpdates");
      }

      private void Hyplinkcheckforupdates_RequestNavigate(object sender, RequestNavigateEventArgs e)
      {
         try
         {
            // Opens the link's URI through the shell; failures are only logged.
            Process.Start(new ProcessStartInfo(((Hyperlink)sender).NavigateUri.ToString()));
         }
         catch (Exception ex)
         {
            log.Error("Error occurred while checking update", ex);
         }
      }
      private void btnCancel_Click(object sender, RoutedEventArgs e)
      {
         // Close also raises OnClosing, which sets the same value again.
         ProLinkSettings.IsCheckForUpdate = "0";
         Close();
      }

      protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
      {
         base.OnClosing(e);
         ProLinkSettings.IsCheckForUpdate = "0";
      }
   }
}
