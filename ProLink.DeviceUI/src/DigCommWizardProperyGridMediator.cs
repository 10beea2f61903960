/*
 * Property grid mediator for the digital communication wizard. Reads are handled by the base class
 * alone, and each user value change, after base handling, clears the widget's hot items whose
 * source is "Screen".
 */
using ProLink.Core;
using ProLink.Core.Client;


namespace ProLink.DeviceUI
{
    public class DigCommWizardProperyGridMediator : WidgetMediatorBase
    {

        public DigCommWizardProperyGridMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)

        {
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);          
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            _DeviceWidget.ClearHotItemsBySource("Screen");
        }     
    }
}
