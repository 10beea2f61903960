/*
 * Drives the commissioning wizard's main screen. On initialization it hides the download progress
 * controls and loads the stored wizard settings. After each read it fills the task status labels,
 * from each item's own value or else from those settings, and copies the default-launch flag into
 * its checkbox. After subscription it counts disabled radio buttons in the main layout plus
 * completed first and second tasks, and when the count is exactly two it changes the wizard's
 * buttons through ButtonState. A user toggle of the checkbox is written back into the same
 * settings object, so InitializeSubscription must run before the other handlers, which use
 * _CwSettings without a null check.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ProLink.DeviceUI;

namespace Pelvato.Device
{
    public class PelvaToCommissioningWizardMediator : WidgetMediatorBase,IWidgetMediator
    {
        /// <summary>
        /// Settings object shared by every handler: read for task statuses and the default-launch
        /// flag, and written by UserValueChanged. It is null until InitializeSubscription sets it.
        /// </summary>
        private CWSettings _CwSettings;
        public bool IsWriteProtected;

        public PelvaToCommissioningWizardMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Hides the progress bar and its status item before the screen is used, and loads the
        /// settings stored under the key CWDefaultLaunch.
        /// </summary>
        public override void InitializeSubscription()
        {
            ((ProLinkProgressBar) _DeviceWidget.GetControl("DownloadConfigurationProgressBar")).Visible = false;
            _DeviceWidget.HideItem("ProgressBarStatus");
            _CwSettings = Device.Settings.GetCommissioningWizardSettings("CWDefaultLaunch");
        }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);

            // Each status item name is also the name of its label control; the order only sets the
            // order in which labels are updated.
            var statusList = new[]
            {
                                  "Task1CharacterizationWizardStatus",
                                  "Task2ConfigureIOWizardStatus", 
                                  "Task4PerformloopTestStatus",
                                  "Task5AnalogTrimStatus",
                                  "Task3MassCompensationStatus",
                                  "Task3SimulateFlowWizardStatus"
                                  
                              };
            foreach (var control in statusList)
            {
                var control1 = _DeviceWidget.GetControl(control);
                // Names with no matching control are skipped entirely, item included.
                if (control1 != null)
                {
                    var staticLabledText = control1 as LabelControl;
                    // When the item has no value yet, it is seeded from the stored settings and
                    // the label shows the localized text for that stored status string.
                    if (_DeviceWidget.GetItem(control).Value == null)
                    {
                        var item = _DeviceWidget.GetItem(control);
                        switch (control)
                        {
                            case "Task1CharacterizationWizardStatus":
                                item.SetValue(_CwSettings.Task1Status);
                                staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task1Status));
                                break;

                            case "Task2ConfigureIOWizardStatus":
                                item.SetValue(_CwSettings.Task2Status);
                                staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task2Status));
                                break;

                            case "Task4PerformloopTestStatus":
                                item.SetValue(_CwSettings.Task4Status);
                                staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task4Status));
                                break;

                            case "Task5AnalogTrimStatus":
                                item.SetValue(_CwSettings.Task5Status);
                                staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task5Status));
                                break;
                            case "Task3MassCompensationStatus":
                                item.SetValue(_CwSettings.Task7Status);
                                staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task8Status));
                                break;

                            case "Task3SimulateFlowWizardStatus":
                                item.SetValue(_CwSettings.Task3Status);
                                staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task3Status));
                                break;
                        }
                    }
                    else if ((_DeviceWidget.GetItem(control) != null) && ( _DeviceWidget.GetItem(control).Value != null))
                    {
                        // Otherwise the label shows the localized text of the item's own value, so
                        // a value already on the item takes precedence over the stored settings.
                        staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_DeviceWidget.GetItem(control).Value.ToString()));
                    }
                }
            }
            // The checkbox display and the widget item are both set from the stored flag, so the
            // two stay in step.
            var controlCheckBox = _DeviceWidget.GetControl("CommissioningWizardStartDefault") as ProLinkCheckBox;
            if (controlCheckBox != null)
            {
                controlCheckBox.SetDataItemChecked(_CwSettings.IsCWDefaultLaunch);
                _DeviceWidget.SetValue("CommissioningWizardStartDefault", _CwSettings.IsCWDefaultLaunch);
            }
            // Runs after all the SetValue calls above, so hot marks from the Screen source are
            // cleared last.
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);
            // Counts disabled radio buttons in the main layout plus first and second tasks whose
            // status is Completed.
            int valueoffalse = 0;

            var statusList = new[]
                                  {
                                      "Task1CharacterizationWizardStatus",
                                      "Task2ConfigureIOWizardStatus",
                                      "Task4PerformloopTestStatus", 
                                      "Task5AnalogTrimStatus", 
                                      "Task3MassCompensationStatus", 
                                      "Task3SimulateFlowWizardStatus",
                                  };
            var cwControl = _DeviceWidget.GetControlList("CWMainScreenRadioButtonLayout");
            // Only the first control in the list is inspected, and only when it is a stack layout;
            // otherwise no buttons are counted.
            if (cwControl.Count > 0 && cwControl[0] is ProLinkStackLayout)
            {
                // OfType already filters by type, so the Where adds no further restriction; only
                // radio buttons directly in the layout's ControlList are counted.
                foreach (var proLinkRadioButton in ((ProLinkStackLayout)cwControl[0]).ControlList.Where(x => x is ProLinkRadioButton).OfType<ProLinkRadioButton>())
                {
                    if (!proLinkRadioButton.Enabled)
                        valueoffalse++;
                }
            }

            foreach (var control in statusList)
            {
                var staticLabledText = _DeviceWidget.GetControl(control) as LabelControl;
                var item = _DeviceWidget.GetItem(control);
                // Task4's item and label are refreshed from the stored settings on every
                // subscription, even if the item already holds a value.
                if (control=="Task4PerformloopTestStatus")
                {
                    item.SetValue(_CwSettings.Task4Status);
                    staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_CwSettings.Task4Status));
                }
                if ((item != null) && (item.Value != null))
                {
                    // Only the first two tasks update their label here and can add to the counter;
                    // the other names do nothing further once Task4 is handled.
                    if (item.Name == "Task1CharacterizationWizardStatus" || item.Name == "Task2ConfigureIOWizardStatus")
                    {
                        staticLabledText.SetLabelText(_DeviceWidget.ResourceProvider.GetString(item.Value.ToString()));
                        // The comparison uses the raw value text Completed, not the localized
                        // label.
                        if (item.Value.ToString() == "Completed")
                        {

                            valueoffalse++;
                        }
                    }
                }
            }
            // Example: one disabled radio button plus Task1 Completed gives 2 and calls
            // ButtonState(false); two disabled buttons with both tasks Completed gives 4 and calls
            // nothing, as does any count other than exactly 2.
            if (valueoffalse == 2)
            {
                ButtonState(false);
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
        }

        /// <summary>
        /// Looks up CommissioningWizardScreen and, if its widget is a WizardWidget, sets its three
        /// button states; value only changes the third argument, true passing false and false
        /// passing true. Nothing happens if the screen is missing or the cast fails.
        /// </summary>
        public void ButtonState(bool value)
        {
            var wizardScreen =Device.Context.GetWidget("CommissioningWizardScreen");
            if (wizardScreen != null)
            {
                var widget = wizardScreen.Widget  as WizardWidget;
                if (widget != null)
                {
                    if (value)
                    {
                        widget.SetButtonState(false, true, false);
                    }
                    else
                    {
                        widget.SetButtonState(false, true, true);
                    }
                }
            }
        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);

            // Only the default-launch checkbox is handled: its value is converted to bool, stored
            // on the shared settings, and then its hot mark is cleared.
            if (eventArgs.Item.Name == "CommissioningWizardStartDefault")
            {
                if (Convert.ToBoolean(eventArgs.Item.Value))
                {
                    _CwSettings.IsCWDefaultLaunch = true;
                }
                else
                {
                    _CwSettings.IsCWDefaultLaunch = false;
                }
                _DeviceWidget.ClearHotItem("CommissioningWizardStartDefault");
            }

        }
    }
}
