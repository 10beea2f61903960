/*
 * Keeps a read-only discrete-output widget in step with its editable property-grid counterpart and
 * releases the outputs when the widget closes. After every read of this widget's items, the
 * definition name picks DO1, DO2 or DO3. The matching editable widget is then looked up by name in
 * the device context. Its OnDO item is read but never written, and it decides which radio button
 * of this widget's on/off pair is checked. Closing runs the base close first and then sends
 * release commands for all three output indexes.
 */
using System;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Controls;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// DiscreteOutputSettingsReadOnlyMediator
    /// </summary>
    public class DiscreteOutputSettingsReadOnlyMediator : WidgetMediatorBase
    {

        /// <summary>
        ///  DiscreteOutputSettingsReadOnlyMediator
        /// </summary>
        /// <param name="name">name</param>
        /// <param name="dataConfiguration">dataConfiguration</param>
        /// <param name="widgetDefinition">widgetDefinition</param>
        public DiscreteOutputSettingsReadOnlyMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// InitializeSubscription
        /// </summary>
        public override void InitializeSubscription()
        {
            // Adds no setup of its own; subscription behaves exactly as in the base class.
            base.InitializeSubscription();
        }

        /// <summary>
        /// AfterReadItems
        /// </summary>
        /// <param name="source">source</param>
        /// <param name="eventArgs">eventArgs</param>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // The base read handling runs first, and the radio pair is set afterwards. The display
            // therefore refreshes only when this widget reads, not when the editable widget's item
            // changes.
            base.AfterReadItems(source, eventArgs);
            UpdateSelectedOptionValue();
        }

        /// <summary>
        /// BeforeCloseWidget
        /// </summary>
        public override void BeforeCloseWidget()
        {
            // Base close handling completes before any release command is sent to the transmitter.
            base.BeforeCloseWidget();
            // On close, all three discrete outputs 0, 1 and 2 are released with 255, and their
            // results are ignored.
            FixDiscreteOutput fixDo = new FixDiscreteOutput(Device);
            // Each call overwrites this message, and nothing reads it afterwards.
            string errorMessage = string.Empty;
            // These indexes match the ones the settings operation uses: 0 is DO1, 1 is DO2 and 2
            // is DO3.
            fixDo.FixUnfixDO(0, 255, out errorMessage);
            fixDo.FixUnfixDO(1, 255, out errorMessage);
            fixDo.FixUnfixDO(2, 255, out errorMessage);
        }

        /// <summary>
        /// UpdateSelectedOptionValue
        /// </summary>
        private void UpdateSelectedOptionValue()
        {
            // The widget's definition name decides which DO pair is refreshed; any name not
            // matched falls through to DO3.
            if (_DeviceWidget.Definition.Name == "DiscreteOutputPropertyGridReadOnlyWidget")
            {
                // The state comes from the editable DO1 widget, not from this widget's own items.
                // If no widget by that name is found, both radio buttons keep their current check
                // state.
                IDeviceWidget propertygridWidget = Device.Context.GetWidget(AppConstants.DiscreteOutputPropertyGridWidgetName);
                // Both buttons are set explicitly in each case so exactly one of the pair ends up
                // checked. Both control names must resolve to a ProLinkRadioButton; otherwise the
                // as-cast yields null and the call throws.
                if (propertygridWidget != null)
                {
                    // Convert.ToBoolean treats a null Value as false and any non-zero number as
                    // true. A string other than "true" or "false" (any case) throws.
                    DataItem onDO1 = propertygridWidget.GetItem(AppConstants.ItemName.OnDO1);
                    // A missing item or one that is false selects "off".
                    if (onDO1 != null && Convert.ToBoolean(onDO1.Value))
                    {
                        (_DeviceWidget.GetControl(AppConstants.OnDO1ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                        (_DeviceWidget.GetControl(AppConstants.OffDO1ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    }
                    else
                    {
                        (_DeviceWidget.GetControl(AppConstants.OffDO1ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                        (_DeviceWidget.GetControl(AppConstants.OnDO1ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    }
                }
            }
            else if (_DeviceWidget.Definition.Name == "DiscreteOutput2PropertyGridReadOnlyWidget")
            {
                // Same shape as the DO1 branch, using the DO2 widget, the OnDO2 item and the DO2
                // control names.
                IDeviceWidget propertygridWidget = Device.Context.GetWidget(AppConstants.DiscreteOutput2PropertyGridWidgetName);
                if (propertygridWidget != null)
                {
                    DataItem onDO2 = propertygridWidget.GetItem(AppConstants.ItemName.OnDO2);
                    // A missing OnDO2 item checks the DO2 "off" button.
                    if (onDO2 != null && Convert.ToBoolean(onDO2.Value))
                    {
                        (_DeviceWidget.GetControl(AppConstants.OnDO2ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                        (_DeviceWidget.GetControl(AppConstants.OffDO2ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    }
                    else
                    {
                        (_DeviceWidget.GetControl(AppConstants.OffDO2ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                        (_DeviceWidget.GetControl(AppConstants.OnDO2ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    }
                }
            }
            else
            {
                // This branch reads the DO3 editable widget and sets the DO3 control names. The
                // widget must therefore carry the DO3 radio buttons whenever its definition name
                // is neither DO1 nor DO2.
                IDeviceWidget propertygridWidget = Device.Context.GetWidget(AppConstants.DiscreteOutput3PropertyGridWidgetName);
                if (propertygridWidget != null)
                {
                    DataItem onDO3 = propertygridWidget.GetItem(AppConstants.ItemName.OnDO3);
                    // A missing OnDO3 item or a false value checks the DO3 "off" button.
                    if (onDO3 != null && Convert.ToBoolean(onDO3.Value))
                    {
                        (_DeviceWidget.GetControl(AppConstants.OnDO3ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                        (_DeviceWidget.GetControl(AppConstants.OffDO3ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    }
                    else
                    {
                        (_DeviceWidget.GetControl(AppConstants.OffDO3ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(true);
                        (_DeviceWidget.GetControl(AppConstants.OnDO3ReadOnlyControlName) as ProLinkRadioButton).SetDataItemChecked(false);
                    }
                }
            }
        }
    }
}
