/*
 * Shows the device's multiphase and flow range conditions as status images in two StatusBox
 * controls. Both images are re-applied when the subscription is set up, after each read, and on
 * every device value change whatever item changed, so they follow the device's current
 * MultiPhaseValue and FlowRangeValue.
 */
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Infrastructure;
using ProLink.Controls;


namespace ProLink.DeviceUI
{
    public class ProcessStatusMediator : WidgetMediatorBase, ProLink.Core.Client.IWidgetMediator
    {
        public ProcessStatusMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        public override void InitializeSubscription()
        {
            base.InitializeSubscription();
            SetProcessStatus(Device.MultiPhaseValue, "MCMultiphaseStatus");
            SetProcessStatus(Device.FlowRangeValue, "MCFlowStatus");
        }
	
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            SetProcessStatus(Device.MultiPhaseValue, "MCMultiphaseStatus");
            SetProcessStatus(Device.FlowRangeValue, "MCFlowStatus");
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            // Value changes that arrive without a widget or device are ignored.
            if (_DeviceWidget == null || _DeviceWidget.Device == null)
            {
                return;
            }
            SetProcessStatus(Device.MultiPhaseValue, "MCMultiphaseStatus");
            SetProcessStatus(Device.FlowRangeValue, "MCFlowStatus");
            
        }

        /// <summary>
        /// A value of 2 shows Failure, 1 shows Warning, and any other value, including 0 or a
        /// negative number, shows Success. A missing control, or one of another type, is skipped.
        /// </summary>
        private void SetProcessStatus(int value, string controlName)
        {
            IProLinkControl lblCntrl = _DeviceWidget.GetControl(controlName);
            if (lblCntrl != null)
            {
                ProLink.Controls.StatusBox lbl = lblCntrl as ProLink.Controls.StatusBox;
                if (lbl != null)
                {
                    if (value == 2)
                    {
                        lbl.SetStatusImage("Failure");
                    }
                    else if (value == 1)
                    {
                        lbl.SetStatusImage("Warning");
                    }
                    else
                    {
                        lbl.SetStatusImage("Success");
                    }
                }
            }
        }

    }
}
