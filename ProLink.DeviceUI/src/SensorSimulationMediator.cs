/*
 * Drives the sensor-simulation page. On Pure_Flow devices it shows or hides the simulation groups
 * by licence and sets the density group's label from the measurement selector, and on every device
 * it enables the wave-parameter fields from each variable's waveform code. After a read that
 * includes EnableSimulationMode, an off value disables every item in that batch except the mode
 * switch and DEN_EnableOrionSimulation. Any other value enables the waveform selectors and sensor
 * readings and runs the per-variable rules. The four EnableDisable*Items helpers share one
 * three-call rule and run again when the user changes a waveform code. On some
 * communication-module device types, three of them also run when the device reports a new mode
 * value.
 */
using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using System;
using System.Linq;
namespace ProLink.DeviceUI
{
    public class SensorSimulationMediator : WidgetMediatorBase
    {       

        /// <summary>
        /// These are item names: the four waveform selectors, and for each variable the
        /// fixed-value, period and minimum and maximum amplitude fields that its waveform code
        /// governs.
        /// </summary>
        readonly string MassFlowWaveForm = "MassFlowWaveformCode";
        readonly string DensityWaveForm = "DensityWaveformCode";
        readonly string TemperatureWaveForm = "LineTempWaveformCode";
        readonly string ViscosityWaveForm = "DynamicViscosityWaveForm";
        readonly string MFFixed = "SimModeFixedValue_MassFlow";
        readonly string MFPeriod = "SineTriWavePeriod_MassFlow";
        readonly string MFMin = "MinSineTriWaveAmp_MassFlow";
        readonly string MFMax = "MaxSineTriWaveAmp_MassFlow";
        readonly string DFixed = "SimModeFixedValue_Density";
        readonly string DPeriod = "SineTriWavePeriod_Density";
        readonly string DMin = "MinSineTriWaveAmp_Density";
        readonly string DMax = "MaxSineTriWaveAmp_Density";
        readonly string LTFixed = "SimModeFixedValue_LineTemp";
        readonly string LTPeriod = "SineTriWavePeriod_LineTemp";
        readonly string LTMin = "MinSineTriWaveAmp_LineTemp";
        readonly string LTMax = "MaxSineTriWaveAmp_LineTemp";
        readonly string VCFixed = "SimModeFixedValue_SimVisc";
        readonly string VCPeriod = "SineTriWavePeriod_SimVisc";
        readonly string VCMin = "MinSineTriWaveAmp_SimVisc";
        readonly string VCMax = "MaxSineTriWaveAmp_SimVisc";

        public SensorSimulationMediator(string name, IDeviceWidget dataConfiguration, WidgetDefinition widgetDefinition) :base(name, dataConfiguration,widgetDefinition) { }

        public override void AfterReadItems(object source, ResultValueItemsEventArgs eventArgs)
        {
            base.AfterReadItems(source, eventArgs);
            // The licence gate applies only to Pure_Flow devices; other device types keep the
            // groups as the page lays them out.
            if (Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.Pure_Flow)            
                CheckLicense();            
            // Enable states change only when this read batch contains the mode item, so reads of
            // other items leave them alone.
            if (eventArgs.ItemValueResultCollection.Contains("EnableSimulationMode"))
            {
                // Off means a non-null value that neither reads as "True" nor converts to 1. For
                // example, a boolean false gives "False" and converts to 0, so it takes this
                // branch. A null value falls to the else branch and enables the fields.
                if (eventArgs.ItemValueResultCollection["EnableSimulationMode"].Value != null && eventArgs.ItemValueResultCollection["EnableSimulationMode"].Value.ToString() != "True" && Convert.ToInt16(eventArgs.ItemValueResultCollection["EnableSimulationMode"].Value) != 1)                
                    foreach (ItemValue value in eventArgs.ItemValueResultCollection)
                    {
                        // The mode switch stays enabled so simulation can be turned back on, and
                        // every other item read in this batch is disabled.
                        if (((ItemValue)value).Name == "EnableSimulationMode")
                            continue;
                        if (((ItemValue)value).Name == "DEN_EnableOrionSimulation")
                            continue;
                        _DeviceWidget.DisableItem(((ItemValue)value).Name);
                    }
                
                else
                {
                    // The selectors are enabled first, then the helpers decide from each
                    // selector's current value which dependent fields are usable.
                    var temp = new string[] { MassFlowWaveForm, DensityWaveForm ,TemperatureWaveForm ,ViscosityWaveForm};
                    foreach (var item in temp)                    
                        _DeviceWidget.EnableItem(item);                   
                    EnableDisableTemperatureItems();
                    EnableDisableDensityItems();
                    EnableDisableMassFlowItems();
                    EnableDisableViscosityItems();
                    var simItem = new string[] { "DriveGain_Sensor_Sim", "LPOFiltered_Sensor_Sim", "RPOFiltered_Sensor_Sim" };
                    foreach (var item in simItem)                    
                        _DeviceWidget.EnableItem(item);
                    
                }


            }
        }

        private void CheckLicense()
        {
            // With the advanced-simulation option, all four simulation groups are shown; without
            // it, all four are hidden.
            if (Device.Context.LicenseService.Options.Contains(LicenseOptions.AdvancedSimulation))
            {
                _DeviceWidget.ShowGroup("SensorSimulation");
                _DeviceWidget.ShowGroup("Density");
                _DeviceWidget.ShowGroup("Temperature");
                _DeviceWidget.ShowGroup("DynamicViscositySimulation");
            }
            else
            {
                _DeviceWidget.HideGroup("SensorSimulation");
                _DeviceWidget.HideGroup("Density");
                _DeviceWidget.HideGroup("Temperature");
                _DeviceWidget.HideGroup("DynamicViscositySimulation");
            }
        }

        private void EnableDisableDensityItems()
        {
            // The fixed-value field is tested against code 1, and the wave fields are disabled at
            // code 1 and enabled at code 2 or 3. For example, code 1 makes only the fixed value
            // usable, while code 2 makes the period and amplitudes usable.
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(DensityWaveForm, 1, DFixed);
            _DeviceWidget.DisableIfValueEqualsTo<int>(DensityWaveForm, 1, DPeriod, DMin, DMax);
            _DeviceWidget.EnableIfValueMatchOne<int>(DensityWaveForm, new int[] { 2, 3 }, DPeriod, DMin, DMax);

        }

        private void EnableDisableMassFlowItems()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(MassFlowWaveForm, 1, MFFixed);
            _DeviceWidget.DisableIfValueEqualsTo<int>(MassFlowWaveForm, 1, MFPeriod,MFMin,MFMax);
            _DeviceWidget.EnableIfValueMatchOne<int>(MassFlowWaveForm, new int[] { 2, 3 }, MFPeriod, MFMin, MFMax);

        }

        private void EnableDisableTemperatureItems()
        {
            // This applies the same three-call rule as the density helper, this time to the
            // line-temperature fields.
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(TemperatureWaveForm, 1, LTFixed);
            _DeviceWidget.DisableIfValueEqualsTo<int>(TemperatureWaveForm, 1, LTPeriod, LTMax, LTMin);
            _DeviceWidget.EnableIfValueMatchOne<int>(TemperatureWaveForm, new int[] { 2, 3 }, LTPeriod, LTMax, LTMin);

        }

        private void EnableDisableViscosityItems()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(ViscosityWaveForm, 1,VCFixed);
            _DeviceWidget.DisableIfValueEqualsTo<int>(ViscosityWaveForm, 1,VCPeriod, VCMax,VCMin);
            _DeviceWidget.EnableIfValueMatchOne<int>(ViscosityWaveForm, new int[] { 2, 3 },VCPeriod, VCMax, VCMin);

        }

        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.UserValueChanged(sender, eventArgs);
            // Each check stands alone, so only the helper for the changed selector runs, and other
            // user edits do nothing here.
            if (eventArgs.Item.Name == TemperatureWaveForm)            
                EnableDisableTemperatureItems();
            if (eventArgs.Item.Name == DensityWaveForm)            
                EnableDisableDensityItems();
            if (eventArgs.Item.Name == MassFlowWaveForm)            
                EnableDisableMassFlowItems();
            if (eventArgs.Item.Name == ViscosityWaveForm)            
                EnableDisableViscosityItems();
            

        }
          
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);


            // The control is looked up before the device-type check, but it is only used on
            // Pure_Flow devices.
            IProLinkControl densityControl = _DeviceWidget.GetControl("Density");
            if (Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.Pure_Flow)
            {


                // In simulation or offline mode, the selector is written from the device name so
                // the label below matches the simulated meter; a live device keeps its own
                // setting.
                if (Device.IsFeatureEnabled("IsSimulation") || Device.IsFeatureEnabled("IsOffline"))
                {
                    switch (Device.Identity.DeviceName)
                    {
                        case "Relative Density Meter":
                            Device.Write("SGMDeviceSelect", 2);//Relative density
                            break;
                        case "Specific Gravity Meter":
                            Device.Write("SGMDeviceSelect", 1);//Specific Gravity
                            break;
                        case "Molecular Weight Meter":
                            Device.Write("SGMDeviceSelect", 4);//Molecular Weight
                            break;
                        default://do nothing, keep device in Density measurement unit.
                            break;
                    }
                }

                // The selector is read back even after a write, so the label follows the device's
                // stored value.
                short densityMeasurement = Device.ReadValue<short>("SGMDeviceSelect");
                if (densityControl != null )
                {
                    // Value 3, and any value outside 1 to 4, leaves the label unchanged.
                    switch (densityMeasurement)
                    {
                        case 1://Specific Gravity
                            (densityControl as ProLinkGroupControl).SetLabel("SpecificGravity");
                            break;
                        case 2://Relative Density
                            (densityControl as ProLinkGroupControl).SetLabel("RelativeDensity");
                            break;
                        case 3://Density
                            break;
                        case 4://Molecular Weight
                            (densityControl as ProLinkGroupControl).SetLabel("MolecularWeight");
                            break;
                    }

                }
            }
        }

        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            base.DeviceValueChanged(sender, eventArgs);
            // Only these communication-module device types react here to device-side mode changes.
            if (Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.ETherNet_IP || 
                Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.Modbus_RTU || 
                Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.Modbus_ASCII || 
                Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.LON_Module || 
                Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.Modbus_TCP || 
                Device.Identity.DeviceTypeCode == (int)DeviceTypeValues.Profibus_Module)
            {
                string name = eventArgs.Item.Name;
                // This uses the same off test as AfterReadItems. Any other value of the mode item,
                // including null, enables the three groups and reruns their field rules, without
                // the viscosity fields.
                if (name == "EnableSimulationMode" && eventArgs.Item.Value != null && eventArgs.Item.Value.ToString() != "True" && Convert.ToInt16(eventArgs.Item.Value) != 1)
                {
                    _DeviceWidget.EnableOrDisableGroups(false, "MassFlow", "Density", "Temperature");   
                }
                else if (name == "EnableSimulationMode")
                {
                    _DeviceWidget.EnableOrDisableGroups(true, "MassFlow", "Density", "Temperature");
                    EnableDisableTemperatureItems();
                    EnableDisableDensityItems();
                    EnableDisableMassFlowItems();
                }
            }
          
        }
    }
}
