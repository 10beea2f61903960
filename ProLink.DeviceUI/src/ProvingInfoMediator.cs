using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Shows exactly one proving setup group, chosen by the proving type on the proving settings
    /// widget.
    /// </summary>
    public class ProvingInfoMediator : WidgetMediatorBase
    {
        public ProvingInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            EnableorDisableGroup();
        }
        public override void OnNext()
        {
            base.OnNext();
            EnableorDisableGroup();
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            // Re-runs subscription setup before each read so the visible group reflects the
            // current proving type.
            InitializeSubscription();
            EnableorDisableGroup();
           
        }

        public void EnableorDisableGroup()
        {
            var ProveBy =Device.Context.GetWidget("ProvingSettingsPropertyGridWidget").GetItem("ProveByCode");
            // With no value yet, the groups stay as they are.
            if (ProveBy.Value != null)
            {
                if (ProveBy.Value.ToString() == "0")
                {
                    _DeviceWidget.HideGroup("VolumeFlowProvingSetupWizard");
                    _DeviceWidget.HideGroup("GasVolumeFlowProvingSetupWizard");
                    _DeviceWidget.ShowGroup("MassFlowProvingSetupWizard");
                }
                else if (ProveBy.Value.ToString() == "5")
                {
                    _DeviceWidget.ShowGroup("VolumeFlowProvingSetupWizard");
                    _DeviceWidget.HideGroup("MassFlowProvingSetupWizard");
                    _DeviceWidget.HideGroup("GasVolumeFlowProvingSetupWizard");
                }
                else
                {
                    _DeviceWidget.ShowGroup("GasVolumeFlowProvingSetupWizard");
                    _DeviceWidget.HideGroup("MassFlowProvingSetupWizard");
                    _DeviceWidget.HideGroup("VolumeFlowProvingSetupWizard");
                }
            }
        }
    }
}
