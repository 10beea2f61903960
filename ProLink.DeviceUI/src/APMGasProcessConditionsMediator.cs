/*
 * Fills a gas process conditions widget with standard temperature and pressure taken from the
 * connected device. Before each item read, the widget is activated. Activation builds a
 * PhaseAdvisorGasWizardUtility from the device, writes both standard values into the widget, and
 * then collects all item values. User edits trigger the same collection step after the base class
 * has handled them.
 */
using NLog;
using ProLink.Core.Client;
using System;
using System.Windows.Controls;

namespace ProLink.DeviceUI
{
    public class APMGasProcessConditionsMediator : WidgetMediatorBase
    {
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public APMGasProcessConditionsMediator(string name, IDeviceWidget dataConfiguration, ProLink.Core.WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnNext()
        {
            base.OnNext();
            InitializeSubscription();
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void BeforeReadItems(ProLink.Core.ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);
            // Activation runs on every read, so the standard temperature and pressure are written
            // again each time items are read.
            OnWidgetActivate();
        }

        public override void AfterReadItems(object source, ProLink.Core.Client.ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
        }

        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();
            try
            {
                PhaseAdvisorGasWizardUtility apmGasWizardUtility = new PhaseAdvisorGasWizardUtility(Device);

                _DeviceWidget.SetValue("GasTemperature", apmGasWizardUtility.GetStdTemperature());
                _DeviceWidget.SetValue("GasPressureDensity", apmGasWizardUtility.GetStdPressure());
                UpdateDataItemsToWorkItem();
            }
            catch (Exception exc)
            {
                // Any failure is logged by its message only, so activation never throws to its
                // caller, and values already set before the failure stay in place.
                log.Error(exc.Message);
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Runs after the base handler, so the collection includes the edited value.
            UpdateDataItemsToWorkItem();
        }

        private void UpdateDataItemsToWorkItem()
        {
            _DeviceWidget.GetAllItemValueCollection();
        }
    }
}
