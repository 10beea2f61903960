/*
 * Toggles the AirXmtrData group on the device widget from the operation's value, and swaps which
 * button of a Show/Hide pair is visible so that only the opposite button is left showing. The
 * factory and current variants act on the same group and differ only in the pair of buttons they
 * swap.
 */
namespace ProLink.DeviceUI
{
    using ProLink.Controls;
    using ProLink.Core;
    using ProLink.Core.Client;
    using System.Windows.Controls;

    /// <summary>
    /// Shows or hides the factory and current values group.
    /// </summary>
    public class LaunchShowFactoryValuesWidget : OperationBase
    {
        /// <summary>
        /// Initializes a new instance of the LaunchShowFactoryValuesWidget class.
        /// </summary>
        /// <param name="DeviceDataConfiguration">associated device</param>
        public LaunchShowFactoryValuesWidget(IDeviceWidget DeviceDataConfiguration)
            : base(DeviceDataConfiguration)
        {
        }

        /// <summary>
        /// Shows or hides the values group.
        /// </summary>
        /// <returns>True if no errors</returns>
        public override bool Execute()
        {
            // Comparison is exact and case-sensitive. A value that matches none of the four cases
            // changes nothing and still returns true. Example: ShowFactoryValue shows the group,
            // hides ShowFactoryValues and shows HideFactoryValues.
            if (this.OperationDefinition.Value == "ShowFactoryValue")
            {            
                this._DeviceWidget.ShowGroup("AirXmtrData");
                // The pressed button is hidden and its counterpart shown, so exactly one of the
                // pair stays visible when both controls exist.
                this.HideShowButtons("ShowFactoryValues", false);
                this.HideShowButtons("HideFactoryValues", true);
                return true;
            }
            else if (this.OperationDefinition.Value == "HideFactoryValue")
            {
                // HideFactoryValue and HideCurrentValue hide the same group, so hiding through
                // either pair also hides what the other pair showed.
                this._DeviceWidget.HideGroup("AirXmtrData");
                this.HideShowButtons("HideFactoryValues", false);
                this.HideShowButtons("ShowFactoryValues", true);
                return true;
            }
            else if (this.OperationDefinition.Value == "ShowCurrentValue")
            {
                this._DeviceWidget.ShowGroup("AirXmtrData");
                this.HideShowButtons("ShowCurrentValues", false);
                this.HideShowButtons("HideCurrentValues", true);
                return true;
            }
            else if (this.OperationDefinition.Value == "HideCurrentValue")
            {
                this._DeviceWidget.HideGroup("AirXmtrData");
                this.HideShowButtons("HideCurrentValues", false);
                this.HideShowButtons("ShowCurrentValues", true);
                return true;
            }          
            return true;           
        }

        /// <summary>
        /// Sets the named button's Visible to status. A name that resolves to no control, or to a
        /// control that is not a ProLinkButton, is ignored without error.
        /// </summary>
        private void HideShowButtons(string name, bool status)
        {
            ProLink.Core.UI.IProLinkControl control = this._DeviceWidget.GetControl(name);
            if (control != null)
            {
                ProLink.Controls.ProLinkButton radiobuttoncontrol = control as ProLink.Controls.ProLinkButton;
                if (radiobuttoncontrol != null)
                {
                    if (status)
                    {
                        radiobuttoncontrol.Visible = true;
                    }
                    else
                    {
                        radiobuttoncontrol.Visible = false;
                    }
                }
            }
        }        
    }
}
