/*
 * Hides the restore progress bar when the wizard moves to its next page, but only while the bar is
 * at 0 or 100.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using System.Windows;

namespace ProLink.DeviceUI
{
    public class RestoreDeviceConfigurationToPCWidgetMediator : WidgetMediatorBase
    {
        #region C O N S T R U C T O R S

        public RestoreDeviceConfigurationToPCWidgetMediator
        (
            string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition
        )
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion

        #region I W I D G E T  M E D I A T O R
        public override void OnNext()
        {
            base.OnNext();
            IProLinkControl progressBarCotrol = base._DeviceWidget.GetControl("RestoreDeviceConfigurationProgressBar");
            if (progressBarCotrol != null)
            {
                var progressBarControl = progressBarCotrol as ProLinkProgressBar;
                if (progressBarControl != null)
                {
                    // At exactly 0 or 100 the bar is hidden. Any value in between, such as 40,
                    // leaves it visible after the user moves on.
                    if (progressBarControl.Value == 0 || progressBarControl.Value == 100)
                    {
                        progressBarControl.Visible = false;
                    }
                }
            }
        }
        #endregion
    }
}
