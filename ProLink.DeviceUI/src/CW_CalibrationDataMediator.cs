/*
 * Once the base class has handled a finished item read, finds the widget registered as
 * "Task1CharacterizationWizard" in the device context and, if it hosts a WizardWidget, sets its
 * buttons with SetButtonState(false, false, true).
 */
using ProLink.Core.Client;
using ProLink.Core;
using ProLink.Controls;
using ProLink.Core.Configuration;
using System.Windows;
using ProLink.Core.UI;

namespace ProLink.DeviceUI
{
    internal class CW_CalibrationDataMediator : WidgetMediatorBase
    {


        #region Constructors

        public CW_CalibrationDataMediator (string name,
                                                 IDeviceWidget dataConfiguration,
                                                 WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }
        #endregion
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // If the wizard widget is missing or is not a WizardWidget, the buttons stay as they
            // are, and nothing else in the read result is used.
            IDeviceWidget currentWidget = Device.Context.GetWidget("Task1CharacterizationWizard");
            if (currentWidget != null)
            {
                if (currentWidget.Widget is WizardWidget)
                {
                    (currentWidget.Widget as WizardWidget).SetButtonState(false, false, true);
                }
            }
        }
    }
}
