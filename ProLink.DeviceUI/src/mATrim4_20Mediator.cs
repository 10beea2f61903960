/*
 * A trim mediator for the first milliamp output that adjusts its display to the measurement point
 * chosen on MaOutputTrim1LabelWidget and, for device type codes 57 and 58, shows a level-shifted
 * reading. Every completed read reruns OnWidgetActivate, so the labels and the level-shifted value
 * are refreshed after each read as well as on activation. Deactivating or closing the widget
 * always releases the first output through FixMilliamp1.
 */
using System;
using System.Text;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Infrastructure;
using ProLink.Controls;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    public class mATrim4_20Mediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// A single converter kept for the mediator's lifetime, used only to rescale the primary
        /// actual reading.
        /// </summary>
        private readonly ConvertValue4_12_20 _convertValue4_12_20 = new ConvertValue4_12_20();
        public mATrim4_20Mediator(String name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) : base(name, dataConfiguration, widgetDefinition)
        {
        }

        public override void OnWidgetDeactivate()
        {
            base.OnWidgetDeactivate();
            UnFix();
        }

        private void UnFix()
        {
            string response = String.Empty;
            FixMilliamp1 fixMilliamp = new FixMilliamp1(Device);
            fixMilliamp.UnFixMA(out response);
        }

        public override void BeforeCloseWidget()
        {
            base.BeforeCloseWidget();
            UnFix();
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            OnWidgetActivate();
        }

        public override void OnWidgetActivate()
        {
            base.OnWidgetActivate();

            IDeviceWidget mATrim1Label = Device.Context.WidgetCollection["MaOutputTrim1LabelWidget"] as DeviceWidget;
            IProLinkControl control = mATrim1Label?.GetControl("DefinemAmeasurementpoint");

            DeviceWidget control2_12_20 = Device.Context.WidgetCollection["4mATrim1OutputWidget"] as DeviceWidget;
            IProLinkControl groupId_12_20 = control2_12_20?.GetControl("mATrimGroupLayout");
            IProLinkControl controlId_12_20 = control2_12_20?.GetControl("MATrim_4_Check");

            ProLinkGroupControl group_4_20 = groupId_12_20 as ProLinkGroupControl;
            ProLinkStaticTextBlock controll_4_20 = controlId_12_20 as ProLinkStaticTextBlock;

            // All three controls must be found and be of the expected types, or the labels are
            // left as they are. The select control's text, 1, 2 or 0, decides which reading items
            // are shown and which resource strings label the group and the text block. Any other
            // text changes nothing.
            if (control != null && groupId_12_20 != null && controlId_12_20 != null)
            {
                SelectControl ctrl = control as SelectControl;
                if (ctrl != null && group_4_20 != null && controll_4_20 != null)
                {
                    if (ctrl.Text == "1")
                    {
                        _DeviceWidget.ShowItem("PrimarymAOutputActual");
                        _DeviceWidget.HideItem("Level_Shifted_4_20mAPresentOutput");
                        group_4_20.SetLabel(Device.ResourceProvider.GetString("12_20mA_Direct"));
                        controll_4_20.SetLabelText(Device.ResourceProvider.GetString("4_12_20mAoutputDescriptionText"));
                    }
                    else if (ctrl.Text == "2")
                    {
                        _DeviceWidget.ShowItem("Level_Shifted_4_20mAPresentOutput");
                        _DeviceWidget.HideItem("PrimarymAOutputActual");
                        group_4_20.SetLabel(Device.ResourceProvider.GetString("4_20mA_Level_Shifted"));
                        controll_4_20.SetLabelText(Device.ResourceProvider.GetString("4mATrim1PrimarymAOutputmessage"));
                    }
                    else if (ctrl.Text == "0")
                    {
                        _DeviceWidget.ShowItem("Level_Shifted_4_20mAPresentOutput");
                        _DeviceWidget.ShowItem("PrimarymAOutputActual");
                        group_4_20.SetLabelText(Device.ResourceProvider.GetString("12_20mA_Direct"));
                        controll_4_20.SetLabelText(Device.ResourceProvider.GetString("4_12_20mAoutputDescription"));
                    }
                }
            }
            // For codes 57 and 58, the primary actual reading is passed through Convert_To_4_20
            // and stored as text with six decimals. Example: a converted result of 12.5 is stored
            // as 12.500000.
            if ((Device.Identity.DeviceTypeCode == 57) || (Device.Identity.DeviceTypeCode == 58))
            {
                double doubleM = Device.ReadValue<double>("PrimarymAOutputActual");
                var y = string.Format("{0:0.000000}", _convertValue4_12_20.Convert_To_4_20(doubleM));
                _DeviceWidget.SetValue("Level_Shifted_4_20mAPresentOutput", y);
            }
        }
    }
}
