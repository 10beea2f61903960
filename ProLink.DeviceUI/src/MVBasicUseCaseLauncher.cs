/*
 * Opens the basic verification wizard, first offering the setup wizard when the device qualifies
 * and setup has not yet succeeded. Over HART no prompt appears and the basic wizard opens
 * directly. Declining the prompt, a failed setup or the bypass button ends the launch before the
 * basic wizard is shown. LaunchWidget loads a widget from the device configuration into the main
 * view. Context, Container and MainView are read but never set here, so they must be assigned
 * before either method is called.
 */
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Regions;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using System.Windows;


namespace ProLink.DeviceUI
{
    /// <summary>
    /// Launches the basic verification wizard, with the same optional setup step as the full
    /// wizard.
    /// </summary>
    public class MVBasicUseCaseLauncher : IDeviceUseCaseLauncher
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
            // Sets the device's stop-sync flag before anything else; Context must not be null.
            Context.Device.IsStopSync = true;          
            // The wizard is created and given its Context before the checks, so every path that
            // opens it shows this same instance.
            MVBasicWizard MvBasicWizard = new MVBasicWizard(Container);
            // Set the current Context
            MvBasicWizard.Context = Context;                       
            bool IsFRPDevice = Context.Device.IsFeatureEnabled("IsFRPSuccess");
            // Both current and legacy setup-capable devices qualify here, as in the full launcher.
            if (((Context.Device.IsFRPDevice || Context.Device.IsFRPLegacyDevice) && (((ProLink.Core.Device)(Context.Device)).Identity.DeviceTypeCode != 75 && !IsFRPDevice)) ||
                ((((ProLink.Core.Device)(Context.Device)).Identity.DeviceTypeCode == 75 && !IsFRPDevice)))
            {
                if (!Context.Device.IsFeatureEnabled("IsHart"))
                {
                    if (ProLink.MessageBox.ProlinkMessageBox.Show(Context.ResourceProvider.GetString("FirstLaunchFRPPopup"), Context.ResourceProvider.GetString("ProLinkIII"), ProLink.MessageBox.MessageBoxButtons.YesNo, MessageBoxImage.Warning) == ProLink.MessageBox.MessageBoxResults.Yes)
                    {

                        Context.Device.SetFRPWinLaunch = false;
                        FRPWizard frpWizard = new FRPWizard(Container);
                        // Set the current Context
                        frpWizard.Context = Context;
                        // The success flag below is read only after ShowDialog returns.
                        frpWizard.Initialize();
                        frpWizard.ShowDialog();

                        // On this return the basic wizard was created but is never initialized or
                        // shown.
                        if (!Context.Device.IsFeatureEnabled("IsFRPSuccess") || frpWizard._WithoutFRPbtnCLick)
                        {
                            return;
                        }

                        MvBasicWizard.Initialize();
                        MvBasicWizard.ShowDialog();
                        return;

                    }
                    else
                    {
                        // Declining the setup prompt ends the launch without opening any wizard.
                        return;
                    }
                }
                else
                {
                    MvBasicWizard.Initialize();
                    MvBasicWizard.ShowDialog();
                    return;
                }
            }
            // Reached by devices that do not qualify or whose setup already succeeded.
            MvBasicWizard.Initialize();
            MvBasicWizard.ShowDialog();
            
        }

        public void LaunchWidget(string widgetName, string target)
        {           
           
            // An unknown name gives null, and nothing is loaded. The widget is placed at the
            // definition's Target, and the target argument is not used.
            WidgetDefinition definition = Context.Device.DeviceConfiguration.GetWidgetDefinition(widgetName);
            if (definition != null)
            {
                MainView.LoadWidget(definition.Target, widgetName, definition);

            }
        }       

    }
}
