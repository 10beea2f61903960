/*
 * Keeps the meter-verification part of a device widget in step with the device. It shows or hides
 * layout groups and sets verification items whenever a read or a value change touches one of three
 * verification-related items. Both event handlers call the base handler first and then run the
 * same re-evaluation, so the layout follows whatever values the base class has just applied. The
 * chosen layout depends on the device type code and software revision, a live read of
 * MeterVerificationEnable, and a set of feature flags. Simulation is handled separately.
 */
using System;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System.Timers;
using ProLink.Core;
#pragma warning disable CS0618 // Type or member is obsolete
#pragma warning disable CS0067

namespace ProLink.DeviceUI
{
    public class EnhancedCoreProcDeviceInfoMediator : WidgetMediatorBase
    {
        public EnhancedCoreProcDeviceInfoMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition)
            : base(name, dataConfiguration, widgetDefinition)
        {

        }
        /// <summary>
        /// Runs after a batch read. It only re-evaluates the layout when the batch contains one of
        /// the three items that affect it, so unrelated reads leave the groups alone.
        /// </summary>
        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            
            if (eventArgs != null && (eventArgs.ItemValueResultCollection.Contains("MeterVerification") || eventArgs.ItemValueResultCollection.Contains("CEQNumber") || eventArgs.ItemValueResultCollection.Contains("MeterVerificationEnable")))
            {
                ShowHideMeterVerificationStrings();
            }
        }

        /// <summary>
        /// Same trigger as AfterReadItems, but for a single item whose value changed, matched by
        /// its name.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            
            if (eventArgs != null && (eventArgs.Item.Name == "MeterVerification" || eventArgs.Item.Name == "CEQNumber" || eventArgs.Item.Name == "MeterVerificationEnable"))
            {
                ShowHideMeterVerificationStrings();
            }
        }

        /// <summary>
        /// Sets MeterVerification to the text "False" (Convert.ToString(false)) when the widget has
        /// that item, and does nothing otherwise.
        /// </summary>
        private void ShowingMeterVerficationWidget()  // Sets the meter verification item to false.
        {
            
            DataItem item = _DeviceWidget.GetItem("MeterVerification");
            if (item != null)
            {
                item.SetValue(Convert.ToString(false));
            }
            else
            {
                return;
            }
            
        }
        private void ShowHideMeterVerificationStrings()
        {
            // Type code 50 at revision 44 or later takes the branch that chooses between the basic
            // and professional layouts. Every other device takes the coil-based branch below.
            if (Device.Identity.DeviceTypeCode == 50 && Device.Identity.SoftwareRevision >= 44)
            {

                DataItem item = _DeviceWidget.GetItem("MeterVerification_ECP");
                object Is_MeterVerificationEnable=null;
                // This is a fresh device read, not the widget's cached value. If the read leaves
                // the object null, Convert.ToBoolean(null) returns false, so the value counts as
                // disabled.
                Device.Read("MeterVerificationEnable",out Is_MeterVerificationEnable);
                // Any one of these is enough for the professional layout: the enable value, or any
                // of the listed feature flags.
                if (Convert.ToBoolean(Is_MeterVerificationEnable) == true || Device.IsFeatureEnabled("Is16483TBRAndSMV") || 
                    Device.IsFeatureEnabled("Is16483SMV") || Device.IsFeatureEnabled("Is22701PVRAndSMV") || Device.IsFeatureEnabled("Is22706TMRAndSMV") || 
                    Device.IsFeatureEnabled("Is25699TBRAndSMV") || Device.IsFeatureEnabled("Is25699NotTBRAndSMV"))
                   
                {
                    // The groups are switched only when the widget has MeterVerification_ECP, so a
                    // widget without it keeps its current layout.
                    if(item != null)
                    {
                        _DeviceWidget.HideGroup("BasicSmartMeterVerificationFeatureLayout");
                        _DeviceWidget.ShowGroup("ProfessionalSmartMeterVerificationFeatureLayout");
                        item.SetValue(Convert.ToString(true));
                    }
                }
                else if ((Convert.ToBoolean(Is_MeterVerificationEnable) == false && !(Device.IsFeatureEnabled("Is16483TBRAndSMV") ||
                    Device.IsFeatureEnabled("Is16483SMV") || Device.IsFeatureEnabled("Is22701PVRAndSMV") || Device.IsFeatureEnabled("Is22706TMRAndSMV") || 
                    Device.IsFeatureEnabled("Is25699TBRAndSMV") || Device.IsFeatureEnabled("Is25699NotTBRAndSMV"))))
                    
                {
                    if(item != null)
                    {
                        // In simulation, the professional layout is still shown but the item is
                        // set to "False". On a real device with nothing enabled, the basic layout
                        // is shown instead.
                        if (Device.IsFeatureEnabled("IsSimulation"))
                        {
                            _DeviceWidget.HideGroup("BasicSmartMeterVerificationFeatureLayout");
                            _DeviceWidget.ShowGroup("ProfessionalSmartMeterVerificationFeatureLayout");
                            item.SetValue(Convert.ToString(false));
                        }
                        else
                        {
                            _DeviceWidget.ShowGroup("BasicSmartMeterVerificationFeatureLayout");
                            _DeviceWidget.HideGroup("ProfessionalSmartMeterVerificationFeatureLayout");
                        }
                    }
                    
                }
                else 
                {
                    if (Device.IsFeatureEnabled("IsMeasurementConfidence") && Device.IsFeatureEnabled("IsSimulation"))
                    {
                        ShowingMeterVerficationWidget();
                    }

                }

            }
            else
            {
                // With the coil feature, the general verification group replaces the basic one.
                // Without it, only the simulation case touches anything, and it clears
                // MeterVerification.
                if (Device.IsFeatureEnabled("IsMeterVerificationCoilEnabled"))
                {
                    _DeviceWidget.ShowGroup("MeterVerificationFeatureLayout");
                    _DeviceWidget.HideGroup("BasicSmartMeterVerificationFeatureLayout");
                }
                else
                {
                    if (Device.IsFeatureEnabled("IsMeasurementConfidence") && Device.IsFeatureEnabled("IsSimulation"))
                    {
                        ShowingMeterVerficationWidget();
                    }

                }
            }
        }
    }
}
