/*
 * Mediator for the PhaseGenius widget. Its only change to the base behaviour is hiding the Apply
 * control after each read.
 */
using ProLink.Core;
using ProLink.Core.UI;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
    public class PhaseGeniusMediator : WidgetMediatorBase
    {
        #region C O N S T R U C T O R S

        public PhaseGeniusMediator
        (
            string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition
        )
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        #endregion

        #region I W I D G E T   M E D I A T O R

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The pattern match skips the hide when the widget has no control named Apply.
            if (this._DeviceWidget.GetControl("Apply") is IProLinkControl item)
            {
                this._DeviceWidget.HideControl(item);
            }
        }

        #endregion
    }
}
