/*
 * Opens a meter verification wizard for the current device, first offering an FRP wizard when the
 * device has not reported FRP success. Launch raises the device's stop-sync flag and builds
 * MVLiteWizard from the Unity container and context. It then either shows that wizard directly or
 * goes through a Yes/No prompt and FRPWizard, returning early when the user declines or FRP does
 * not succeed. LaunchWidget places widget definitions from the device configuration into MainView.
 */
using ProLink.Core.UI;
using Microsoft.Practices.Composite.Regions;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using System.Windows;


namespace ProLink.DeviceUI
{
    public class MVLiteUseCaseLauncher : IDeviceUseCaseLauncher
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
            if (Context != null && Context.Device != null)
            {
                // Raised before either wizard is built; nothing in this class clears it again.
                Context.Device.IsStopSync = true;
            }
            MVLiteWizard mvLiteWizard = new MVLiteWizard(Container);
            // Set the current Context
            mvLiteWizard.Context = Context;
            bool IsFRPDevice = Context.Device.IsFeatureEnabled("IsFRPSuccess");
            // This reduces to: IsFRPSuccess is off and the device is either FRP or has type code
            // 75. For example, a type 75 device without FRP success enters this branch even when
            // IsFRPDevice is false.
            if (Context.Device.IsFRPDevice && (((ProLink.Core.Device)(Context.Device)).Identity.DeviceTypeCode != 75 && !IsFRPDevice) 
               || (((ProLink.Core.Device)(Context.Device)).Identity.DeviceTypeCode == 75 && !IsFRPDevice))
            {
                // HART devices skip the prompt and go straight to the verification wizard.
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

                        // The feature is read again after the dialog closes, so the verification
                        // wizard opens only if FRP now reports success and the without-FRP button
                        // was not used.
                        if (!Context.Device.IsFeatureEnabled("IsFRPSuccess") || frpWizard._WithoutFRPbtnCLick)
                        {
                            return;
                        }

                        mvLiteWizard.Initialize();
                        mvLiteWizard.ShowDialog();
                        return;
                    }
                    else
                    {
                        return;
                    }
                }
                else
                {
                    mvLiteWizard.Initialize();
                    mvLiteWizard.ShowDialog();
                    return;
                }
            }
            mvLiteWizard.Initialize();
            mvLiteWizard.ShowDialog();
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
