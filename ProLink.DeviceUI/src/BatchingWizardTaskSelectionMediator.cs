/*
 * Keeps the six task-status labels on the batching wizard's task-selection screen in step with
 * stored task statuses. AfterSubscribe shows whatever value each status item already holds.
 * AfterReadItems loads the "TaskStatus" batching wizard settings into _BatchingWizardSettings. It
 * seeds any status item that has no value from the matching BWTaskNStatus property and shows it;
 * otherwise it shows the item's existing value. Both paths end by clearing hot items whose source
 * is "Screen". AfterReadItems then calls SetButtonState(true) to set the buttons of the
 * "BatchingWizardScreen" wizard widget.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using System;


namespace ProLink.DeviceUI
{
    public class BatchingWizardTaskSelectionMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        #region Private Members
        /// <summary>
        /// Assigned at the start of each AfterReadItems call and read only inside that method.
        /// </summary>
        private BatchingWizardSettings _BatchingWizardSettings;
        #endregion Private Members

        #region Constructor
    
        public BatchingWizardTaskSelectionMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }

        /// <summary>
        /// A status item whose value is null leaves its label untouched, and a control that is not
        /// a LabelControl is skipped by the null check on the cast.
        /// </summary>
        public override void AfterSubscribe(object sender, SubscriptionEvent eventArgs)
        {
            base.AfterSubscribe(sender, eventArgs);

            // Each string is used both as a control name and as an item name. The same list
            // appears in AfterReadItems, so the two must change together.
            var taskVariables = new string[] {
                                        "Task1ConfigureFlowSourceWizardStatus" ,
                                        "Task2StagesWizardStatus",
                                        "Task3ConfigureDiscreteIOWizardStatus",
                                        "Task4SetTargetWizardStatus",
                                        "Task5SelectDeliveryWizardStatus",
                                        "Task6ResetBatchTotalWizardStatus"
                                        }; 
            foreach (string name in taskVariables )
            {
                var control = _DeviceWidget.GetControl(name);
                if (control != null)
                {                       
                    var label = control as ProLink.Controls.LabelControl;
                    var widgetVariable = _DeviceWidget.GetItem(name);
                    if (widgetVariable != null && widgetVariable.Value != null)
                    {
                        if (label != null)
                        {
                            // The stored value is used as a resource key, so an item holding
                            // "Completed" shows the provider's string for the key "Completed".
                            label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(widgetVariable.Value.ToString()));
                        }
                    }
                    
                }
            }
            // Runs after every label update, including when no label was found.
            _DeviceWidget.ClearHotItemsBySource("Screen");            
        }
        #endregion Constructor

        #region Public Methods
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
                        
            // TaskStatusOperation and Task6ResetBatchTotalScreenStatusOperation write "Completed"
            // into this same "TaskStatus" settings object. That lets completed statuses come back
            // here when items have no value.
            _BatchingWizardSettings = Device.Settings.GetBatchingWizardSettings("TaskStatus");

            var taskVariables = new string[] {
                                        "Task1ConfigureFlowSourceWizardStatus" ,
                                        "Task2StagesWizardStatus",
                                        "Task3ConfigureDiscreteIOWizardStatus",
                                        "Task4SetTargetWizardStatus",
                                        "Task5SelectDeliveryWizardStatus",
                                        "Task6ResetBatchTotalWizardStatus"
                                        };            
            foreach (string name in taskVariables)
            {
                var control = _DeviceWidget.GetControl(name);
                if (control != null)
                {
                    var label = control as ProLink.Controls.LabelControl;                                      
                    // Example: the Task3 item's value is null and BWTask3Status is "Completed".
                    // The item is then set to "Completed" and its label shows the resource string
                    // for "Completed".
                    if (_DeviceWidget.GetItem(name).Value == null)
                    {
                        var item = _DeviceWidget.GetItem(name);
                        // Each case pairs TaskN's status item with the BWTaskNStatus property of
                        // the same number; a name with no case changes nothing.
                        switch (name)
                        {
                            case "Task1ConfigureFlowSourceWizardStatus":
                                item.SetValue(_BatchingWizardSettings.BWTask1Status);
                                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_BatchingWizardSettings.BWTask1Status));
                                break;
                            case "Task2StagesWizardStatus":
                                item.SetValue(_BatchingWizardSettings.BWTask2Status);
                                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_BatchingWizardSettings.BWTask2Status));
                                break;
                            case "Task3ConfigureDiscreteIOWizardStatus":
                                item.SetValue(_BatchingWizardSettings.BWTask3Status);
                                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_BatchingWizardSettings.BWTask3Status));
                                break;
                            case "Task4SetTargetWizardStatus":
                                item.SetValue(_BatchingWizardSettings.BWTask4Status);
                                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_BatchingWizardSettings.BWTask4Status));
                                break;
                            case "Task5SelectDeliveryWizardStatus":
                                item.SetValue(_BatchingWizardSettings.BWTask5Status);
                                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_BatchingWizardSettings.BWTask5Status));
                                break;
                            case "Task6ResetBatchTotalWizardStatus":
                                item.SetValue(_BatchingWizardSettings.BWTask6Status);
                                label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_BatchingWizardSettings.BWTask6Status));
                                break;
                        }

                    }
                    else if (_DeviceWidget.GetItem(name) != null && _DeviceWidget.GetItem(name).Value != null)
                    {
                        // The item already has a value, so it is shown directly and the settings
                        // are not consulted.
                        label.SetLabelText(_DeviceWidget.ResourceProvider.GetString(_DeviceWidget.GetItem(name).Value.ToString()));
                    }
                }
            }
            _DeviceWidget.ClearHotItemsBySource("Screen");
            // Runs on every read, whatever the statuses turned out to be.
            SetButtonState(true);
        }

        /// <summary>
        /// Does nothing if the "BatchingWizardScreen" widget is missing or is not a WizardWidget.
        /// true passes (false, true, false) and false passes (false, false, true).
        /// </summary>
        public void SetButtonState(bool value)
        {
            var widget = Device.Context.GetWidget("BatchingWizardScreen");
            
            if (widget != null)
            {
                var wizardWidget = widget.Widget as WizardWidget;
                if (wizardWidget != null)
                {
                    if (value)
                        wizardWidget.SetButtonState(false, true, false);
                    else
                        wizardWidget.SetButtonState(false, false, true);
                }
            }
        }


        #endregion
    }
}
