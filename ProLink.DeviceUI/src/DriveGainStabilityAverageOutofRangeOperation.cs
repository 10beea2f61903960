/*
 * Displays a modal alert detail dialog for the widget control keyed
 * "3_DriveGainStabilityAverageOutofRange". Execute obtains the control from the widget held by
 * OperationBase and builds an AlertDetailedView from the widget context and control definition. It
 * titles the view from the label's resource string and tries to apply the application icon before
 * ShowDialog blocks.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using Unity;
using System;
using System.Windows.Media;
using NLog;
using System.Windows;
namespace ProLink.DeviceUI
{
    class DriveGainStabilityAverageOutofRangeOperation : OperationBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        public DriveGainStabilityAverageOutofRangeOperation(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
            {
            }

            public IUnityContainer Container { get; set; }

            /// <summary>
            /// Performs the operation.
            /// </summary>
            /// <returns></returns>
            public override bool Execute()
            {
                //Get the control
                IProLinkControl control = _DeviceWidget.GetControl("3_DriveGainStabilityAverageOutofRange");
                //Create detailed view
                AlertDetailedView detailedView = new AlertDetailedView(_DeviceWidget.Context, control.Definition);
                //Set label
                detailedView.Title = ResourceProvider.GetString(control.Definition.Label);
            // Any exception while fetching the icon resource is logged and swallowed, so showing
            // the alert never depends on the icon being found.
            try
            {
                //Set icon
                detailedView.Icon = System.Windows.Application.Current.FindResource("ApplicationIcon") as ImageSource;
            }
            catch (Exception Ex)
            {
                log.Error("Exception Captured in setting icon DriveGainStabilityAverageOutofRangeOperation ", Ex);
            }
            //Show dialog
            detailedView.ShowDialog();
                // Always reports success once the dialog has been closed.
                return true;
            }
        }
    }
