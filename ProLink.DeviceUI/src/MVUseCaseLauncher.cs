/*
 * Opens the full meter verification wizard for the current device after checking that the local
 * database file exists and is non-empty. When the device is FRP, FRP legacy or type code 75 and
 * has not reported FRP success, non-HART devices first get a Yes/No prompt to run FRPWizard.
 * Declining, or leaving FRP unsuccessful, ends the launch without the verification wizard. Every
 * other path reaches a single Initialize and ShowDialog of MVWizard. LaunchWidget places widget
 * definitions from the device configuration into MainView.
 */
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Regions;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using System.Windows;
using System.IO;

namespace ProLink.DeviceUI
{
    public class MVUseCaseLauncher : IDeviceUseCaseLauncher
    {
        public IDeviceUI UseCaseController {get;set;}
        public IDeviceContext Context {get;set;}
        public DeviceDashboardView MainView {get;set;}
        public IUnityContainer Container { get; set; }
       
        public void LaunchTabWidget(LaunchTabWidgetDefinition launchWidgetDefinition)
        {
            
        }

        public void Launch(string name)
        {
            // A missing file and a zero-length file both get the same error box.
            string strfilePath = ProLink.Core.Util.ProLinkPath.ApplicationPath.ToString() + "\\Database\\ProlinkDB.db";
            if (File.Exists(strfilePath))
            {
                FileInfo infoFile = new FileInfo(strfilePath);
                if (infoFile.Length == 0)
                {
                    ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("databaseNotFound"), Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                    return;
                }
                else if (infoFile.Length > 0)
                {
                    // Built before the FRP checks, so it exists even on paths that return without
                    // showing it.
                    MVWizard mvWizard = new MVWizard(Container);                    
                    // Set the current Context
                    mvWizard.Context = Context;
                    bool IsFRPDevice = Context.Device.IsFeatureEnabled("IsFRPSuccess");
                    // This reduces to: IsFRPSuccess is off and the device is FRP, FRP legacy or
                    // type code 75. For example, a type 75 device lacking FRP success enters this
                    // branch whatever its FRP flags say.
                    if (((Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice)  && (((ProLink.Core.Device)(Context.Device)).Identity.DeviceTypeCode != 75 && !IsFRPDevice))
                        || (((ProLink.Core.Device)(Context.Device)).Identity.DeviceTypeCode == 75 && !IsFRPDevice))
                    {
                        // HART devices skip the prompt and fall through to the verification
                        // wizard.
                        if (!Context.Device.IsFeatureEnabled("IsHart"))
                        {
                            if (ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FirstLaunchFRPPopup"), Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning) == ProLink.MessageBox.MessageBoxResults.Yes)
                            {

                                Context.Device.SetFRPWinLaunch = false;

                                FRPWizard frpWizard = new FRPWizard(Container);                                
                                // Set the current Context
                                frpWizard.Context = Context;
                                frpWizard.Initialize();
                                frpWizard.ShowDialog();

                                

                                // The feature is read again after the dialog closes; continuing
                                // needs FRP success and no use of the without-FRP button.
                                if (!Context.Device.IsFeatureEnabled("IsFRPSuccess") || frpWizard._WithoutFRPbtnCLick)
                                {
                                    return;
                                }
                            }
                            else
                            {
                                return;
                            }
                        }
                    }
                    // Reached by a successful FRP run, by HART devices and by devices that need no
                    // FRP step.
                    mvWizard.Initialize();
                    mvWizard.ShowDialog();                    
                    return;
                }
            }
            else
            {
                ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("databaseNotFound"), Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.OK, MessageBoxImage.Error);
                return;
            }
        }

        public void LaunchWidget(string widgetName, string target)
        {           
           
            // Placement comes from the definition's own Target; a name with no definition leaves
            // the view unchanged.
            WidgetDefinition definition = Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            if (definition != null)
            {
                MainView.LoadWidget(definition.Target, widgetName, definition);

            }
        }

       

    }
}
