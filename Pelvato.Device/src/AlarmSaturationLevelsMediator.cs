/*
 * Writes one of two fixed sets of alarm and saturation levels to the device after each read, but
 * only in simulation or offline mode. The set is chosen by whether the widget item
 * analog_standard_mode reads as "0". All three levels go out in a single batched Device.Write. A
 * non-good status is only logged: nothing is retried and the user is not told.
 */
using System;
using ResultCode = ProLink.Core.StatusCode;
using Unity;
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.Configuration;
using ProLink.Core.UI;
using ProLink.DeviceUI;
using ProLink.MessageBox;
using ProLink.DataEntityLibrary;
using NLog;

namespace Pelvato.Device
{
    /// <summary>
    /// AlarmSaturationLevelsMediator makes device variable values to default when device is in standard analog mode.
    /// </summary>
    internal class AlarmSaturationLevelsMediator : WidgetMediatorBase, IWidgetMediator, IDisposable
    {
        /// <summary>
        /// Shared by all instances and used only to record failed writes.
        /// </summary>
        private static readonly NLog.Logger log = LogManager.GetCurrentClassLogger();

        #region Constructor

        public AlarmSaturationLevelsMediator(string name,
            IDeviceWidget dataConfiguration,
            WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        #endregion

        #region Methods

        #region Overriden Methods

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            // Base read handling runs first; the checks below then look at the widget's item
            // value.
            base.AfterReadItems(source, eventArgs);
            
            // Against a device that is neither simulated nor offline, this override adds nothing
            // to the base behaviour.
            if (this.Device.IsFeatureEnabled("IsSimulation") == true 
                || this.Device.IsFeatureEnabled("IsOffline") == true )
            {
                DataItem item = this._DeviceWidget.GetItem("analog_standard_mode");
                // A null mode value means neither set is written.
                if (item.Value != null)
                {
                    ItemValue variableValue = null;
                    ItemResultCollection resultCollection = null;
                    ItemValueCollection valueCollection = new ItemValueCollection();
                    DiagnosticInfoCollection diagCollection = null;
                    ResultCode resultCode = StatusCode.Good;
                    // The test compares strings, so an int 0 gives "0" and picks the first set,
                    // while 1, or a value whose text is "0.0", goes to the else branch.
                    if (item.Value.ToString() == "0") //SetDefaultValue
                    {
                        variableValue = new ItemValue { Name = "low_alarm_level", Value = 3.75 };
                        valueCollection.Add(variableValue);
                        variableValue = new ItemValue { Name = "high_saturation_level", Value = 20.8 };
                        valueCollection.Add(variableValue);
                        variableValue = new ItemValue { Name = "low_saturation_level", Value = 3.9 };
                        valueCollection.Add(variableValue);
                        // The result and diagnostic collections are not inspected; only the
                        // overall status decides whether to log.
                        if (!StatusCode.IsGood(this.Device.Write(new OperationContext(), valueCollection, out resultCollection, out diagCollection)))
                        {
                            log.Error("Write failuer occured in Class : AlarmSaturationLevelsMediator");
                        }
                    }
                    else //Revert to old values
                    {
                        // The same three variables get a second fixed set of values, so every
                        // non-"0" mode ends in the same state.
                        variableValue = new ItemValue { Name = "low_alarm_level", Value = 3.5 };
                        valueCollection.Add(variableValue);
                        variableValue = new ItemValue { Name = "high_saturation_level", Value = 20.5 };
                        valueCollection.Add(variableValue);
                        variableValue = new ItemValue { Name = "low_saturation_level", Value = 3.8 };
                        valueCollection.Add(variableValue);

                        if (!StatusCode.IsGood(this.Device.Write(new OperationContext(), valueCollection, out resultCollection, out diagCollection)))
                        {
                            log.Error("Write failuer occured for variables 'low_alarm_level','low_saturation_level','low_saturation_level' in Class :: AlarmSaturationLevelsMediator");
                        }
                    }
                }
            }
        }
        #endregion

        #endregion
    }
}
