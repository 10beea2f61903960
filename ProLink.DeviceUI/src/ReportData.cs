/*
 * Carries the text of one report as pairs of string properties, each item having a ...Key and a
 * ...Value property. The pairs are grouped into user, test, transmitter, flow, density,
 * measurement, result and certification sections. Every property is an automatic get/set with no
 * logic, so each starts as null and accepts any string, including an empty one. Nothing links a
 * Key to its Value: whatever fills the object must set both halves, and a reader sees null for any
 * half left unset.
 */
using System.Linq;
using System.Windows;

namespace ProLink.DeviceUI
{
    /// <summary>
    /// As a class, an instance is passed by reference, so a property set through one holder is seen
    /// by every other holder of the same object.
    /// </summary>
    public class ReportData
    {
        // We need to be able to set K/V pairs (and their translations) here to try and shorting out the Report code from the actual data and results 


        //*******************USER INFO
        public string OwnerKey
        { get; set; }
        public string OwnerValue
        { get; set; }

        public string CompanyKey
        { get; set; }
        public string CompanyValue
        { get; set; }

        /// <summary>
        /// ContactValue is declared before ContactKey, unlike the Key-then-Value order of its
        /// neighbours; code that reads properties by name is unaffected.
        /// </summary>
        public string ContactValue
        { get; set; }
        public string ContactKey
        { get; set; }

        public string TelephoneKey
        { get; set; }
        public string TelephoneValue
        { get; set; }

        public string LocationKey
        { get; set; }
        public string LocationValue
        { get; set; }

        public string AppServiceKey
        { get; set; }
        public string AppServiceValue
        { get; set; }


        //********** General test Info
        public string TestNameKey
        { get; set; }
        public string TestNameValue
        { get; set; }

        public string NoteKey
        { get; set; }
        public string NoteValue
        { get; set; }

        public string SpecLimitKey
        { get; set; }
        public string SpecLimitValue
        { get; set; }

        public string TagKey
        { get; set; }
        public string TagValue
        { get; set; }

        //*****************Transmitter Info
        public string ModelKey
        { get; set; }
        public string ModelValue
        { get; set; }

        public string TransSerialNumberKey
        { get; set; }
        public string TransSerialNumberValue
        { get; set; }

        public string CPUniqeIDKey
        { get; set; }
        public string CPUniqeIDValue
        { get; set; }

        public string SensorModelKey
        { get; set; }
        public string SensorModelValue
        { get; set; }

        public string SensorSerialNumberKey
        { get; set; }
        public string SensorSerialNumberValue
        { get; set; }

        public string CPAssemblyNumberKey
        { get; set; }
        public string CPAssemblyNumberValue
        { get; set; }

        //****************** Flow Variables

        public string FlowDampingKey
        { get; set; }
        public string FlowDampingValue
        { get; set; }

        public string FlowCalibrationFactorKey
        { get; set; }
        public string FlowCalibrationFactorValue
        { get; set; }

        public string MassFactorKey
        { get; set; }
        public string MassFactorValue
        { get; set; }

        public string DensityFactorKey
        { get; set; }
        public string DensityFactorValue
        { get; set; }

        public string VolumeFactorKey
        { get; set; }
        public string VolumeFactorValue
        { get; set; }

        public string FactoryZeroKey
        { get; set; }
        public string FactoryZeroValue
        { get; set; }

        //****************Density Variables

        public string DensityDampingKey
        { get; set; }
        public string DensityDampingValue
        { get; set; }

        public string K1Key
        { get; set; }
        public string K1Value
        { get; set; }

        public string K2Key
        { get; set; }
        public string K2Value
        { get; set; }

        /// <summary>
        /// D1Key and D2Key are declared together ahead of D1Value and D2Value. As everywhere in
        /// this class, the pairing is by name only.
        /// </summary>
        public string D1Key
        {
            get; set;
             
        }
        public string D2Key
        {
            get; set;

        }

        public string D1Value
        { get; set; }

        public string D2Value
        { get; set; }


        //**************** Measure variables
        public string MassFlowRateKey
        { get; set; }
        public string MassFlowRateValue
        { get; set; }

        public string VolumeFlowRateKey
        { get; set; }
        public string VolumeFlowRateValue
        { get; set; }

        public string DensityKey
        { get; set; }
        public string DensityValue
        { get; set; }

        public string TemperatureKey
        { get; set; }
        public string TemperatureValue
        { get; set; }

        public string External_PressureInputKey
        { get; set; }
        public string External_PressureInputValue
        { get; set; }

        /// <summary>
        /// CurrentZero is a separate pair from FactoryZero above, so filling one leaves the other
        /// null.
        /// </summary>
        public string CurrentZeroKey
        { get; set; }
        public string CurrentZeroValue
        { get; set; }

        /// <summary>
        /// These names mirror constants in MVNDDANames, such as SMVLPOMeterFactor,
        /// SMVRPOMeterFactor, DriveGain and External_PressureInput, but this class holds no
        /// reference to them; a renamed key there is not reflected here.
        /// </summary>
        public string SMVLPOMeterFactorKey
        { get; set; }
        public string SMVLPOMeterFactorValue
        { get; set; }

        public string SMVRPOMeterFactorKey
        { get; set; }
        public string SMVRPOMeterFactorValue
        { get; set; }

        public string DriveGainKey
        { get; set; }
        public string DriveGainValue
        { get; set; }



        //***************Results

        public string ConfigurationChangedKey
        { get; set; }
        /// <summary>
        /// Every result is typed as string, so a numeric or yes/no result must already be formatted
        /// as text before it is stored, and no check is made on its content.
        /// </summary>
        public string ConfigurationChangedValue
        { get; set; }

        public string ZeroChangedKey
        { get; set; }
        public string ZeroChangedValue
        { get; set; }

        public string MVResultKey
        { get; set; }
        public string MVResultValue
        { get; set; }

        /// <summary>
        /// RunCounterValue is text too, so it cannot be compared or incremented numerically without
        /// parsing first.
        /// </summary>
        public string RunCounterKey
        { get; set; }
        public string RunCounterValue
        { get; set; }

        //*****************Certification
        public string DensityTemperatureCoefficientKey
        { get; set; }
        public string DensityTemperatureCoefficientValue
        { get; set; }

        public string AltusCompatibleFlowTempCoeffKey
        { get; set; }
        public string AltusCompatibleFlowTempCoeffValue
        { get; set; }

        public string DensityFDCalibrationKey
        { get; set; }
        public string DensityFDCalibrationValue
        { get; set; }

        public string TransmitterRevisionKey
        { get; set; }
        public string TransmitterRevisionValue
        { get; set; }

        public string CoreProcessorRevKey
        { get; set; }
        public string CoreProcessorRevValue
        { get; set; }

        /// <summary>
        /// ProlinkRevision is the last pair; a new item means adding both a Key and a Value
        /// property.
        /// </summary>
        public string ProlinkRevisionKey
        { get; set; }
        public string ProlinkRevisionValue
        { get; set; }

      
    }
}
