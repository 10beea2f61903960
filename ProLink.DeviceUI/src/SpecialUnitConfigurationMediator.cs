/*
 * Limits two special-unit text fields to four characters once the widget's subscription is set up.
 */
using System.Windows;
using System.Windows.Controls;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
namespace ProLink.DeviceUI
{
    public class SpecialUnitConfigurationMediator : WidgetMediatorBase, IWidgetMediator 
    {
        public SpecialUnitConfigurationMediator(string name, IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetStringLenght("SpecialMassTotalOrInventUnit_Str8");
            SetStringLenght("SpecialMassFlowUnit_Str8");
        }

        /// <summary>
        /// Sets MaxLength to 4 on the named control only when it is a TextControl; a null or any
        /// other kind of control fails the is test and is left unchanged.
        /// </summary>
        public void SetStringLenght(string  name)
        {
            var control = _DeviceWidget.GetControl(name);
            if (control is TextControl)
            {
                (control as TextControl).MaxLength = 4;
            }
        }
    }
}
