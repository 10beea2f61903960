/*
 * Sets the buttons of OptimizeSignalProcessingWizard while DigitalSignalProcessing1 is its active
 * page, and rescales two signal-processing items before they are written to devices whose software
 * revision is below 104. After every read and after subscription, coil_drive_frequency decides the
 * buttons: a value of zero on the widget named DigitalSignalProcessing1 selects one pattern, and
 * every other case selects the other. Before a write, signal_processing_limit and
 * signal_processing_percent are replaced by the widget value times 10.
 */
using System;

using NLog;

using NLog.Targets;

using ProLink.Core;

using ProLink.DataEntityLibrary;

using ProLink.DeviceUI;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;

namespace Pelvato.Device
{
    public class OptimizeDSPMediator : WidgetMediatorBase
    {
        private static readonly new Logger log = LogManager.GetCurrentClassLogger();

        public OptimizeDSPMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            DataItem coilDriveFrequencyItem = _DeviceWidget.GetItem("coil_drive_frequency");

            // Short-circuit order keeps a null item away from Convert.ToInt16. A widget with any
            // other name always takes the false branch, and a null Value converts to 0, which
            // selects true.
            if (_DeviceWidget.Name == "DigitalSignalProcessing1" && coilDriveFrequencyItem != null && Convert.ToInt16(coilDriveFrequencyItem.Value) == 0)
            {
                SetButtonState(true);
            }
            else
            {
                SetButtonState(false);
            }
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            DataItem coilDriveFrequencyItem = _DeviceWidget.GetItem("coil_drive_frequency");

            if (_DeviceWidget.Name == "DigitalSignalProcessing1" && coilDriveFrequencyItem != null && Convert.ToInt16(coilDriveFrequencyItem.Value) == 0)
            {
                SetButtonState(true);
            }
            else
            {
                SetButtonState(false);
            }
        }

        public override void BeforeWriteItems(object source, WriteItemsEventArgs eventArgs)
        {
            base.BeforeWriteItems(source, eventArgs);
            if (eventArgs.ItemValueCollection.Contains("signal_processing_limit"))
            {
                var value = eventArgs.ItemValueCollection["signal_processing_limit"];

                // At revision 104 and above, the value in the write collection is sent unchanged.
                if (Device.Identity.SoftwareRevision < 104)
                {
                    value.Value = GetConvertedValue("signal_processing_limit");
                }
            }

            if (eventArgs.ItemValueCollection.Contains("signal_processing_percent"))
            {
                var value = eventArgs.ItemValueCollection["signal_processing_percent"];
                if (Device.Identity.SoftwareRevision < 104)
                {
                    value.Value = GetConvertedValue("signal_processing_percent");
                }
            }
        }
        /// <summary>
        /// Reads the item from the widget, multiplies it by 10 as a float and truncates to short;
        /// for example, 12.34 gives 123.4 and then 123. On a conversion error it logs and returns
        /// 0, so 0 is what BeforeWriteItems writes.
        /// </summary>
        public short GetConvertedValue(string ItemName)
        {
            short Limit;

            try
            {
                Limit = (short)((Convert.ToSingle(_DeviceWidget.GetItem(ItemName).Value)) * 10);
                return Limit;
            }
            catch (Exception Ex)
            {
                log.Error(" Error while executing Event notification's Methods", Ex);
            }
            return 0;
        }
        public void SetButtonState(bool value)
        {
            WizardWidget mywidget = Device.Context.GetWidget("OptimizeSignalProcessingWizard").Widget as WizardWidget;
            // Buttons change only while DigitalSignalProcessing1 is the active page; on any other
            // page the call does nothing. true passes (true, false, true) and false passes (true,
            // true, false).
            if (mywidget.GetActiveWidegt() == "DigitalSignalProcessing1")
            {
                if (value)
                {
                    mywidget.SetButtonState(true, false, true);

                }
                else
                {
                    mywidget.SetButtonState(true, true, false);
                }
            }
        }
    }
}
