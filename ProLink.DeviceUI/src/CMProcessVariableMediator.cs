using System;
using System.Linq;
using NLog;
using ProLink.Core.Client;
using ProLink.Core;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Mediator that refreshes the active curve name and custom total labels on each device value
    /// change.
    /// </summary>
    class CMProcessVariableMediator : WidgetMediatorBase
    {

        /// <summary>
        /// Constructor for a process variable widget mediator
        /// </summary>
        /// <param name="name">String representing the name of the mediator</param>
        /// <param name="dataConfiguration">Base class for all Device Widgets passed in</param>
        /// <param name="widgetDefinition">Contains all the information relative to the widget</param>
        public CMProcessVariableMediator(string name, IDeviceWidget dataConfiguration,
                                                        WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {
        }

        /// <summary>
        /// Method is called when a device value changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Both updates run on every device value change, whichever item changed.
            UpdateActiveCurve();
            UpdateLables();
        }

        /// <summary>
        /// Update the active curve name, numbered from 1. Include original/extended characters for 8XX devices.
        /// </summary>
        private void UpdateActiveCurve()
        {
            // Zero-based index; displayed as index + 1.
            int activeCurveIndex = Device.ReadValue<int>("ActiveCalculationCurve");

            // get extended curve name
            string activeCurve = string.Empty;
            
            // check for 8XX purpose only
            if (Device.IsFeatureSetMatch("Is8XX"))
            {
                // Trailing and leading NUL characters are stripped so fixed-length string padding
                // does not appear in the label.
                string originalCurveName = Device.ReadValue<string>("OriginalActiveCurveName_Str12").Trim(new char [] { '\0' });

                // if the original curve has an extended name, device returns reserved data and extended names
                string reservedName = Device.ReadValue<string>("ExtendedActiveCurveName_Str12").Trim(new char [] { '\0' });

                // The extended part is appended directly, so a long name read as two 12-character
                // fields is shown joined.
                string curveName = originalCurveName + reservedName;
                
                 // For example, index 2 with name "X" gives "3. X".
                 activeCurve = Convert.ToString(activeCurveIndex + 1) + ". " + curveName;
            }
            else
            {
                string curveName= Device.ReadValue<string>("CurveNName_Str12").Trim(new char [] { '\0' });

                activeCurve = Convert.ToString(activeCurveIndex + 1) + ". " + curveName;
            }

            _DeviceWidget.SetValue("CurveName", activeCurve);
        }

        /// <summary>
        /// Updated Lables
        /// </summary>
        private void UpdateLables()
        {
            // Custom labels apply only to device type code 65 when the ECoreSupported feature is
            // enabled.
            if (Device.Identity.DeviceTypeCode == 65 && Device.IsFeatureEnabled("ECoreSupported"))
            {
                SetLabel("EDStandardVolumeTotalLabel_Str22", "EDStdVolumeTotal");
                SetLabel("EDStandardVolumeInventoryLabel_Str22", "EDStdVolumeInventory");
                SetLabel("EDNetMassTotalLabel_Str22", "EDNetMassTotal");
                SetLabel("EDNetVolumeTotalLabel_Str22", "EDNetVolumeTotal");
                SetLabel("EDNetMassInventoryLabel_Str22", "EDNetMassInventory");
                SetLabel("EDNetVolumeInventoryLabel_Str22", "EDNetVolumeInventory");
            }
        }

        private void SetLabel(string sourceItem, string destinationItem)
        {
            string destinationLabel;

            // fetch the custom label and assign it to the given process variable
            destinationLabel = Device.ReadValue<string>(sourceItem);
            // A null or empty custom label keeps the existing text, so only labels the device
            // actually sets replace the defaults.
            if (!string.IsNullOrEmpty(destinationLabel))
            {
                _DeviceWidget.SetValue(destinationItem, destinationLabel);
            }
        }
    }
}
