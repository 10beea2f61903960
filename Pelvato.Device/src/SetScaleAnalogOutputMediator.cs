/*
 * Prepares the scaled range page of the "ScaledAnalogTrimWizard". On subscription it seeds
 * "SetLow" with 1 and "SetHigh" with 20. Before every read it sets the wizard's buttons with the
 * flags false, false, true.
 */
using System;
using System.Windows;
using NLog;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.DataEntityLibrary;
using ProLink.DeviceUI;
using ProLink.MessageBox;

namespace Pelvato.Device
{
    public class SetScaleAnalogOutputMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        public SetScaleAnalogOutputMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);

            // Looked up on each read; if the cast yields null, the buttons keep their state.
            WizardWidget wizardWidget = Device.Context.GetWidget("ScaledAnalogTrimWizard").Widget as WizardWidget; // without Modbus modification
            if (wizardWidget != null)
            {
                wizardWidget.SetButtonState(false, false, true);
            }
        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();

            new LineTextDefinition();
            // The same item names are read from "SetScaledRangeOutputWidget" by the scaled trim
            // pages when they fill their output field.
            _DeviceWidget.SetValue("SetLow", 1f);
            _DeviceWidget.SetValue("SetHigh", 20f);
        }
    }    
}
