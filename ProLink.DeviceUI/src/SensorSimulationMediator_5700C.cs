/*
 * Runs the sensor-simulation widget of a device page. It shows or hides the simulation groups by
 * license on device type 61, and it enables each quantity's fixed-value or waveform fields by the
 * selected waveform code. When the user edits a base volume flow rate together with mass flow or
 * density, it derives the other quantity and keeps it in fields, which EnableOrDisableControls
 * writes to the device on the next enable pass. After reads and device changes, the
 * EnableSimulationMode value decides whether the fields are disabled or re-enabled. The volume
 * flow field is then refreshed from a fresh device read. Unit code 253 sends conversions through
 * helper methods that read the special base units from the device.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using NLog;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;
using ProLink.Controls;
using ItemCollection = ProLink.Core.ItemCollection;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// Each override in this class calls its base method before doing its own work, so the base
    /// widget state is already updated when these rules read item values.
    /// </summary>
    public class SensorSimulationMediator_5700C : WidgetMediatorBase, IWidgetMediator
    {
         /// <summary>
         /// Used only by the three special-unit helpers, to log a failed or empty device read
         /// before they return 0.
         /// </summary>
         readonly Logger log = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Adds nothing to the base construction; all state below is set later by the event
        /// overrides.
        /// </summary>
        public SensorSimulationMediator_5700C(string name,IDeviceWidget dataConfiguration ,WidgetDefinition widgetDefinition)
            : base(name,dataConfiguration,widgetDefinition) 
        {
        }
           /// <summary>
           /// Item names of the four waveform selectors. Selector value 1 goes with the quantity's
           /// fixed-value item, and values 2 and 3 go with its period, minimum and maximum items.
           /// </summary>
           readonly string MassFlowWaveForm = "MassFlowWaveformCode";
           readonly string DensityWaveForm = "DensityWaveformCode";
           readonly string TemperatureWaveForm = "LineTempWaveformCode";
           readonly string ViscosityWaveForm = "DynamicViscosityWaveForm";
           /// <summary>
           /// Each quantity has a group of four item names: fixed value, period, minimum and
           /// maximum. The Enable/Disable*Items methods switch these items as a unit.
           /// </summary>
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

        /// <summary>
        /// Density derived in UserValueChanged from an edited volume and mass. It is held here
        /// until EnableOrDisableControls writes it to the device.
        /// </summary>
        double  ConvertedDensityToUserUnit;
        /// <summary>
        /// Mass flow derived in UserValueChanged from an edited volume and density, held for the
        /// same deferred write.
        /// </summary>
        double  ConvertedMassToUserUnit;
        /// <summary>
        /// Pending-write flag: 0 means nothing pending, 1 means write ConvertedDensityToUserUnit,
        /// and 2 means write ConvertedMassToUserUnit. It is set in UserValueChanged and reset to 0
        /// in EnableOrDisableControls.
        /// </summary>
        int  MassOrDensityEditedWithVolume;

         /// <summary>
         /// After the base subscription is set up, fills the volume flow field from a device read
         /// so it shows a value before the first read cycle.
         /// </summary>
         public override void InitializeSubscription()
         {
             base.InitializeSubscription();
             SimulatedVolumeParameterVisibilityandValue();
         }
         /// <summary>
         /// Handles each completed read batch: it applies the license check on type 61, then
         /// enables or disables fields when the batch includes the simulation switch.
         /// </summary>
         public override void  AfterReadItems(object source ,ResultValueItemsEventArgs eventArgs)	
	    {
            base.AfterReadItems(source, eventArgs);
            if (Device.Identity.DeviceTypeCode == 61)//5700C Transmitter  
            {
                CheckLicense();              
            }
            if (eventArgs.ItemValueResultCollection.Contains("EnableSimulationMode"))              
            {
                // Simulation counts as off only if the value is non-null, is not "True" and does
                // not convert to 1. A null value falls through to the enabling branch.
                if (eventArgs.ItemValueResultCollection["EnableSimulationMode"].Value != null && eventArgs.ItemValueResultCollection["EnableSimulationMode"].Value.ToString() != "True" &&
                    Convert.ToInt16(eventArgs.ItemValueResultCollection["EnableSimulationMode"].Value) != 1)
                {
                    // Disables every item in this read batch except the two switch items, so the
                    // user can still turn simulation back on.
                    foreach (ItemValueResult itemValue in eventArgs.ItemValueResultCollection)
                    {
                        if (itemValue.Name != "EnableSimulationMode" && itemValue.Name != "DEN_EnableOrionSimulation")
                            _DeviceWidget.DisableItem(itemValue.Name);
                    }
                }
                else
                {
                    // Simulation is on or unknown, so the per-quantity rules and any pending
                    // derived write are applied.
                    EnableOrDisableControls();                
                }
            }
	    }
      
        /// <summary>
        /// The order matters here. The selectors are enabled first and the per-quantity rules then
        /// read their values. After that any pending derived value is written once, and the flag is
        /// cleared. The volume fields are re-enabled, and after a 100 ms pause the volume value is
        /// read back from the device.
        /// </summary>
        private void EnableOrDisableControls()       
        {
            _DeviceWidget.EnableItems(new string[] { MassFlowWaveForm, DensityWaveForm, TemperatureWaveForm, ViscosityWaveForm});
            EnableDisableTemperatureItems();
            EnableDisableDensityItems();
            EnableDisableMassFlowItems();
            EnableDisableViscosityItems();
            _DeviceWidget.EnableItems(new string[] { "DriveGain_Sensor_Sim", "LPOFiltered_Sensor_Sim", "RPOFiltered_Sensor_Sim" });                    
            // A pending value from the last volume edit is written to the device only here. For
            // example, flag 1 writes the derived density to SimModeFixedValue_Density.
            if (MassOrDensityEditedWithVolume == 1)
            {
                Device.Write(DFixed, ConvertedDensityToUserUnit);
            }
            else if (MassOrDensityEditedWithVolume == 2)
            {
                Device.Write(MFFixed, ConvertedMassToUserUnit);
            }
            // Clearing the flag makes each derived value go out at most once per edit.
            MassOrDensityEditedWithVolume = 0;
            _DeviceWidget.EnableItems(new string[] { "BaseVolumeFlowRate", "BaseVolumeFlowRateGas" });
            // Blocks the calling thread for 100 ms before the device read in
            // SimulatedVolumeParameterVisibilityandValue.
            System.Threading.Thread.Sleep(100);
            SimulatedVolumeParameterVisibilityandValue();
        }
        /// <summary>
        /// All four simulation groups are shown or hidden together, depending only on whether the
        /// license has the SensorSimulation option.
        /// </summary>
        private void CheckLicense()
        {
            if (Device.Context.LicenseService.Options.Contains(LicenseOptions.SensorSimulation))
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
        
        /// <summary>
        /// Applies the waveform-selector rule to the density items. UserValueChanged and
        /// EnableOrDisableControls both call it.
        /// </summary>
        private void EnableDisableDensityItems()
        {
            // Selector value 1 goes with the fixed-value item, while 1 turns period, min and max
            // off and 2 or 3 turns them on. For example, selector 2 enables DPeriod, DMin and
            // DMax.
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(DensityWaveForm, 1, new string[] { DFixed });
            _DeviceWidget.DisableIfValueEqualsTo<int>(DensityWaveForm, 1, new string[] { DPeriod, DMin, DMax });
            _DeviceWidget.EnableIfValueMatchOne<int>(DensityWaveForm, new int[] { 2, 3 }, new string[] { DPeriod, DMin, DMax });
        }
        /// <summary>
        /// Same selector rule as for density, applied to the mass flow items.
        /// </summary>
        private void EnableDisableMassFlowItems()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(MassFlowWaveForm, 1, new string[] { MFFixed });
            _DeviceWidget.DisableIfValueEqualsTo<int>(MassFlowWaveForm, 1, new string[] { MFPeriod, MFMin, MFMax });
            _DeviceWidget.EnableIfValueMatchOne<int>(MassFlowWaveForm, new int[] { 2, 3 }, new string[] { MFPeriod, MFMin, MFMax });
        }
        /// <summary>
        /// Same selector rule, applied to the line temperature items.
        /// </summary>
        private void EnableDisableTemperatureItems()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(TemperatureWaveForm, 1, new string[] { LTFixed });
            _DeviceWidget.DisableIfValueEqualsTo<int>(TemperatureWaveForm, 1, new string[] { LTPeriod, LTMax, LTMin });
            _DeviceWidget.EnableIfValueMatchOne<int>(TemperatureWaveForm, new int[] { 2, 3 }, new string[] { LTPeriod, LTMax, LTMin });
        }

        /// <summary>
        /// Same selector rule, applied to the simulated viscosity items.
        /// </summary>
        private void EnableDisableViscosityItems()
        {
            _DeviceWidget.EnableOrDisableIfValueEqualsTo<int>(ViscosityWaveForm, 1, new string[] { VCFixed });
            _DeviceWidget.DisableIfValueEqualsTo<int>(ViscosityWaveForm, 1, new string[] { VCPeriod, VCMax, VCMin });
            _DeviceWidget.EnableIfValueMatchOne<int>(ViscosityWaveForm, new int[] { 2, 3 }, new string[] { VCPeriod, VCMax, VCMin });
        }

        /// <summary>
        /// Reacts to user edits. It re-applies the rule for the changed waveform selector, then
        /// derives mass flow or density when a base volume field has been edited.
        /// </summary>
        public override void UserValueChanged(object sender, DataItemEventArgs eventArgs)
        {           
            base.UserValueChanged(sender, eventArgs);

            // Only the quantity whose selector changed is evaluated again; the other three keep
            // their current enabled state.
            if (eventArgs.Item.Name == TemperatureWaveForm)
            {
                EnableDisableTemperatureItems();
            }

            if (eventArgs.Item.Name == DensityWaveForm)
            {
                EnableDisableDensityItems();
            }
            if (eventArgs.Item.Name == MassFlowWaveForm)
            {
                EnableDisableMassFlowItems();
            }
            if (eventArgs.Item.Name == ViscosityWaveForm)
            {
                EnableDisableViscosityItems();
            }

            //Changes made to support obtaining of unit from service port variable      

            var itemVolFlowRate = _DeviceWidget.GetItem("BaseVolumeFlowRate");          
            // Both volume items and the two fixed-value items are fetched on every edit, whichever
            // item changed.
            var itemVolFlowRateGas = _DeviceWidget.GetItem("BaseVolumeFlowRateGas");
            var itemMassFlowRate = _DeviceWidget.GetItem("SimModeFixedValue_MassFlow");
            var itemDensity = _DeviceWidget.GetItem("SimModeFixedValue_Density");
            // The unit codes are read from the device on each edit, so the conversions use the
            // device's current units.
            int densityUnit = Device.ReadValue<ushort>("DensityUnitCode");
            int volUnitCode = Device.ReadValue<ushort>("StdOrSpclVolumeFlowRateUnitCode");
            int gasVolUnitCode = Device.ReadValue<ushort>("GSVFlowRateUnitCode");
            int massUnitCode = Device.ReadValue<ushort>("StdOrSpclMassFlowRateUnitCode");
            // The volume is converted before the code checks whether a volume field was edited.
            // With code 253 this also costs a device read in GetSpecialUnitVolumeValue.
            double volumeInKGperSec;
            // Gas devices take the value from the gas volume field with the gas unit code, and the
            // branch tests the gas volume unit code against 253.
            if (Device.IsFeatureEnabled("Gas"))
            {
                if (gasVolUnitCode != 253) // normal volume units
                    volumeInKGperSec = GALRAVIO.Device.GalravioUtility.ConvertVolume2LiterPerSec(Convert.ToDouble(itemVolFlowRateGas.Value), gasVolUnitCode); //Value -- unit = 2-Litter per second
                else
                    volumeInKGperSec = GetSpecialUnitVolumeValue(Convert.ToDouble(itemVolFlowRateGas.Value));
            }
            else
            {
                // Non-gas devices use the liquid volume field and its unit code.
                if (volUnitCode != 253) // normal volume units
                    volumeInKGperSec = GALRAVIO.Device.GalravioUtility.ConvertVolume2LiterPerSec(Convert.ToDouble(itemVolFlowRate.Value), volUnitCode); //Value -- unit = 2-Litter per second
                else
                    volumeInKGperSec = GetSpecialUnitVolumeValue(Convert.ToDouble(itemVolFlowRate.Value));
            }
            // The derivation runs only if one of the volume fields is hot, meaning edited in the
            // widget.
            if ((itemVolFlowRate != null && itemVolFlowRate.IsHot) ||
                (itemVolFlowRateGas != null && itemVolFlowRateGas.IsHot))
            {
                // If mass flow is also hot, density is derived from mass and volume. Otherwise
                // mass flow is derived from the current density and the volume.
                if (itemMassFlowRate.IsHot)
                {
                    double massInKGperSec;
                    if (massUnitCode != 253 && itemMassFlowRate.Value != null)
                        massInKGperSec = GALRAVIO.Device.GalravioUtility.ConvertMass2KGPerSec(Convert.ToDouble(itemMassFlowRate.Value), massUnitCode);//KG/sec
                    else
                        massInKGperSec = GetSpecialUnitMassValue(Convert.ToDouble(itemMassFlowRate.Value));
                    // A volume of zero or less skips the division and leaves the flag unchanged,
                    // so nothing is written.
                    if (volumeInKGperSec > 0)
                    {
                        // Example: 2 from ConvertMass2KGPerSec divided by 4 from the volume
                        // conversion gives 0.5. That ratio is then passed with densityUnit to
                        // ConvertToCommon.
                        double density = massInKGperSec / volumeInKGperSec;//density conversion                   
                        ConvertedDensityToUserUnit = (GALRAVIO.Device.GalravioUtility.ConvertToCommon(GALRAVIO.Device.UnitConversionType.Density, densityUnit, density, "DensityConversion"));   
                        MassOrDensityEditedWithVolume = 1;                     
                    }
                }
                else
                {
                    // When density is null the computation is skipped, but the flag is still set
                    // to 2 below. The later write then uses the mass value kept from an earlier
                    // edit, or 0.
                    if (itemDensity.Value != null)
                    {
                        // Example: a density that converts to 0.8 by ConvertDensity2KGPerL,
                        // multiplied by a volume of 10, gives 8 before conversion to the mass
                        // unit.
                        double densityInMass = (GALRAVIO.Device.GalravioUtility.ConvertDensity2KGPerL(Convert.ToDouble(itemDensity.Value), densityUnit)) * volumeInKGperSec;
                        if (massUnitCode != 253)
                        {
                            ConvertedMassToUserUnit = (GALRAVIO.Device.GalravioUtility.ConvertToCommon(GALRAVIO.Device.UnitConversionType.Density, massUnitCode, densityInMass, "MassFlowConversion"));
                        }
                        else
                        {
                            // For special mass units, the target unit code comes from
                            // GetSpecialMassUnit, which costs another device read.
                            ConvertedMassToUserUnit = (GALRAVIO.Device.GalravioUtility.ConvertToCommon(GALRAVIO.Device.UnitConversionType.Density, GetSpecialMassUnit(), densityInMass, "MassFlowConversion"));
                        }
                    }
                    MassOrDensityEditedWithVolume = 2;
                }
            }

        }

        /// <summary>
        /// Runs before each read on type 61. It sets the label of the Density group from
        /// SGMDeviceSelect.
        /// </summary>
        public override void BeforeReadItems(ItemCollection itemsToReadCollection)
        {
            base.BeforeReadItems(itemsToReadCollection);          
            IProLinkControl density = _DeviceWidget.GetControl("Density");
            if (Device.Identity.DeviceTypeCode == 61) //5700C Transmitter  
            {
                // In simulation or offline sessions, SGMDeviceSelect is first written from the
                // device name, so the read just below returns the value matching that name.
                if (Device.IsFeatureEnabled("IsSimulation")||Device.IsFeatureEnabled("IsOffline"))
                {
                    switch (Device.Identity.DeviceName)
                    {
                        case "Relative Density Meter":
                            Device.Write("SGMDeviceSelect", 2);
                            break;
                        case "Specific Gravity Meter":
                            Device.Write("SGMDeviceSelect", 1);
                            break;
                        case "Molecular Weight Meter":
                            Device.Write("SGMDeviceSelect", 4);
                            break;
                        default: break;
                    }
                }
                // This read supplies the label selector: 1, 2 and 4 each set a label.
                var method = Device.ReadValue<Int16>("SGMDeviceSelect");
                if (density != null)
                {
                    var group = density as ProLinkGroupControl;
                    // Values 3 and any others leave the label as it is.
                    switch (method)
                    {
                        case 2:
                            group.SetLabel("RelativeDensity");
                            break;
                        case 1:
                            group.SetLabel("SpecificGravity");
                            break;
                        case 3:
                                   break;
                        case 4:
                                   group.SetLabel("MolecularWeight");
                                   break;
                        default:
                                   break;
                    }
                }
            }
            
        }
        /// <summary>
        /// Reacts to values changing on the device. It disables groups or re-enables controls
        /// according to the simulation switch, then always refreshes the volume field.
        /// </summary>
        public override void DeviceValueChanged(object sender, DataItemEventArgs eventArgs)
        {
            //Changes made to support obtaining of unit from service port variable        
            base.DeviceValueChanged(sender, eventArgs);
         

            var itemSimMode = _DeviceWidget.GetItem("EnableSimulationMode");
            var itemVolFlowRate = _DeviceWidget.GetItem("BaseVolumeFlowRate");
            var itemVolFlowRateGas = _DeviceWidget.GetItem("BaseVolumeFlowRateGas");
            // Null is treated as on here, while any value that is neither "True" nor 1 turns the
            // groups off.
            if (itemSimMode.Value != null && itemSimMode.Value.ToString() != "True" &&
                Convert.ToInt16(itemSimMode.Value) != 1)
            {
                // Unlike AfterReadItems, this disables whole groups rather than single items.
                _DeviceWidget.EnableOrDisableGroups(false, new string[] { "MassFlow", "Density", "Temperature", "VolumeFlow", "DriveGain", "LPOFiltered", "RPOFiltered" });
            }
            else
            {
                EnableOrDisableControls();
                // The gas volume field is enabled again only if the user is not editing it and the
                // device does not have the Liquid feature.
                if ((itemVolFlowRateGas != null && !itemVolFlowRateGas.IsHot) && !Device.IsFeatureEnabled("Liquid"))
                {
                    _DeviceWidget.EnableItems(new string[] { "BaseVolumeFlowRateGas" });
                    System.Threading.Thread.Sleep(100);
                }
                // This mirrors the gas case for the liquid volume field and the Gas feature.
                if ((itemVolFlowRate != null && !itemVolFlowRate.IsHot) && !Device.IsFeatureEnabled("Gas"))
                {
                    _DeviceWidget.EnableItems(new string[] { "BaseVolumeFlowRate" });
                    System.Threading.Thread.Sleep(100);
                }
            }
            // Runs in both branches, so the volume field shows the device's value after every
            // device change.
            SimulatedVolumeParameterVisibilityandValue();

        }
        /// <summary>
        /// Copies the device's current volume flow rate into the widget's volume field: the gas
        /// reference rate on gas devices, and VolumeFlowRate otherwise.
        /// </summary>
        private void SimulatedVolumeParameterVisibilityandValue()
        {
            object obj;
            if (Device.IsFeatureEnabled("Gas"))
            {
                Device.Read("GSVRefVolumeFlowRate", out obj);
                if (obj != null)
                {
                    double gasSimVolFlowRate;
                    // If the value does not parse, TryParse leaves 0 and the field is set to 0.
                    double.TryParse(obj.ToString(), out gasSimVolFlowRate);
                    _DeviceWidget.SetValue("BaseVolumeFlowRateGas", gasSimVolFlowRate);                   
                }
            }
            else
            {
                Device.Read("VolumeFlowRate", out obj);
                if (obj != null)
                {
                    double simVolFlowRate;
                    double.TryParse(obj.ToString(), out simVolFlowRate);
                    _DeviceWidget.SetValue("BaseVolumeFlowRate", simVolFlowRate);                    

                }
            }
        }
        /// <summary>
        /// Converts a mass value given in the special unit, using the base mass unit and time base
        /// read from the device. It returns 0 when the read fails or yields no collection. A
        /// missing item stays at code 0.
        /// </summary>
        public double GetSpecialUnitMassValue(double massValue)
        {
            int specMassUnit = 0;
            int specMassBaseTimeUnit = 0;

            var paramsToRead = new ItemCollection();
            paramsToRead.Add(new Item("BaseMassUnit"));
            paramsToRead.Add(new Item("BaseTimeUnitForSpecialMassUnit"));

            ItemValueResultCollection itemsRead;
            DiagnosticInfoCollection diagInfoColl;

            if (!StatusCode.IsGood(Device.Read(new OperationContext(), paramsToRead, out itemsRead, out diagInfoColl)))
            {
                log.Error("SensorSimulationMediator::Unable to read report parameters from the xmtr");
                return 0;
            }

            if (itemsRead == null)
            {
                log.Error("SensorSimulationMediator::Special units collection is null");
                return 0;
            }

            if (itemsRead.Contains("BaseMassUnit")) //auto flow rate
                specMassUnit = Convert.ToInt16(itemsRead["BaseMassUnit"].Value);

            if (itemsRead.Contains("BaseTimeUnitForSpecialMassUnit")) //time base
                specMassBaseTimeUnit = Convert.ToInt16(itemsRead["BaseTimeUnitForSpecialMassUnit"].Value);

            // The time base and base unit codes, plus the value, go to the utility for conversion
            // to the standard format.
            return GALRAVIO.Device.GalravioUtility.GetSpecialUnitMassValueInStandardUnitFormat(specMassBaseTimeUnit, specMassUnit, massValue);

        }

        /// <summary>
        /// Reads the liquid and gas special-unit items in one request. It then chooses by device
        /// feature which base unit and time base to use. It returns 0 when the read fails.
        /// </summary>
        public double GetSpecialUnitVolumeValue( double volumeValue )
        {
            var specVolUnit = 0;
            var specVolBaseTimeUnit = 0;
            var paramsToRead = new ItemCollection();

            ItemValueResultCollection itemsRead;
            paramsToRead.Add(new Item("BaseVolumeUnit")); //auto flow rate
            paramsToRead.Add(new Item("BaseTimeUnitForSpecialVolumeUnit")); //time base
            paramsToRead.Add(new Item("BaseGSVUnit"));
            paramsToRead.Add(new Item("BaseTimeUnitForSpecialGSVUnit"));
            DiagnosticInfoCollection diagInfoColl;

            if (!StatusCode.IsGood(Device.Read(new OperationContext(), paramsToRead, out itemsRead, out diagInfoColl)))
            {
                log.Error("SensorSimulationMediator::Unable to read report parameters from the xmtr");
                return 0;
            }

            if (itemsRead == null)
            {
                log.Error("SensorSimulationMediator::Special units collection is null");
                return 0;
            }
            if (itemsRead.Contains("BaseVolumeUnit") || itemsRead.Contains("BaseGSVUnit"))
            {
                // If the device has neither the Liquid nor the Gas feature, the unit stays 0. The
                // time base below follows the same rule.
                if (Device.IsFeatureEnabled("Liquid"))
                    specVolUnit = Convert.ToInt16(itemsRead["BaseVolumeUnit"].Value);
                else if (Device.IsFeatureEnabled("Gas"))
                    specVolUnit = Convert.ToInt16(itemsRead["BaseGSVUnit"].Value);
            }
            if (itemsRead.Contains("BaseTimeUnitForSpecialVolumeUnit") || itemsRead.Contains("BaseTimeUnitForSpecialGSVUnit"))
            {
                if (Device.IsFeatureEnabled("Liquid"))
                    specVolBaseTimeUnit = Convert.ToInt16(itemsRead["BaseTimeUnitForSpecialVolumeUnit"].Value);
                else if (Device.IsFeatureEnabled("Gas"))
                    specVolBaseTimeUnit = Convert.ToInt16(itemsRead["BaseTimeUnitForSpecialGSVUnit"].Value);
            }
            return GALRAVIO.Device.GalravioUtility.GetSpecialUnitVolumeValueInStandardUnitFormat(specVolBaseTimeUnit, specVolUnit, volumeValue);
        }

        /// <summary>
        /// Works out the standard mass-unit code matching the device's special mass unit, from the
        /// base unit and time base. It returns 0 when the read fails.
        /// </summary>
        public int GetSpecialMassUnit()
        {
            int specMassUnit = 0;
            int specMassBaseTimeUnit = 0;

            var paramsToRead = new ItemCollection();
            paramsToRead.Add(new Item("BaseMassUnit"));
            paramsToRead.Add(new Item("BaseTimeUnitForSpecialMassUnit"));
            paramsToRead.Add(new Item("SpecialMassUnitConversionFactor"));

            ItemValueResultCollection itemsRead;
            DiagnosticInfoCollection diagInfoColl;

            if (!StatusCode.IsGood(Device.Read(new OperationContext(), paramsToRead, out itemsRead, out diagInfoColl)))
            {
                log.Error("SensorSimulationMediator::Unable to read report parameters from the xmtr");
                return 0;
            }

            if (itemsRead == null)
            {
                log.Error("SensorSimulationMediator::Special units collection is null");
                return 0;
            }

            if (itemsRead.Contains("BaseMassUnit")) //auto flow rate
                specMassUnit = Convert.ToInt16(itemsRead["BaseMassUnit"].Value);

            if (itemsRead.Contains("BaseTimeUnitForSpecialMassUnit")) //time base
                specMassBaseTimeUnit = Convert.ToInt16(itemsRead["BaseTimeUnitForSpecialMassUnit"].Value);

            // Only the time base and base mass unit go into the lookup. UserValueChanged uses the
            // resulting code as the target unit for ConvertToCommon.
            return GALRAVIO.Device.GalravioUtility.SpecialMassUnitInStandardUnitFormat(specMassBaseTimeUnit, specMassUnit);

        }

    }
}
