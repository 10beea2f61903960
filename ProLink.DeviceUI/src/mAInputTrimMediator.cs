/*
 * Cleans up milliamp input trimming when the widget is deactivated or closed. UnFix writes 0 to
 * both trim-start items and, on simulated devices only, also writes 2 to
 * mAIActualCurrentBeingMeasured. The base handler runs first in both cases.
 */
namespace ProLink.DeviceUI
{
    using NLog;
    using ProLink.Core;
    using ProLink.Core.Client;

    public class mAInputTrimMediator : WidgetMediatorBase
    {
        public mAInputTrimMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            UnFix();
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            UnFix();
        }

        private void UnFix()
        {
            Device.Write("Start4mATrim", 0);
            Device.Write("Start20mATrim", 0);

            if (Device.IsFeatureEnabled("IsSimulation"))
            {
                Device.Write("mAIActualCurrentBeingMeasured", 2);
            }
        }
    }
}
