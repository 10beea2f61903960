using System.Collections.Generic;
using ProLink.Core;
using ProLink.Core.Client;
using System.ComponentModel;
using System.Windows;
using NLog;

namespace ProLink.Controls
{
    /// <summary>
    /// This class is model class of MCConfig tool page.
    /// </summary>
    public class MCMeterCompensationViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// event occures when propert changes
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// method for notify property changed
        /// </summary>
        /// <param name="propertyName"></param>
        protected void OnPropertyChanged(string propertyName)
        {
            // Raises the event only when something is subscribed. With no binding attached,
            // setting a property just stores the value.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }


        // <summary>
        // CompensationFactorValue
        // </summary>        
        private string _CompensationFactorValue;
        /// <summary>
        /// Holds the five-decimal text of the decorrection factor. It stays null until a read
        /// returns a seventh result.
        /// </summary>
        public string CompensationFactorValue
        {
            get { return _CompensationFactorValue; }
            set
            {
                _CompensationFactorValue = value;
                OnPropertyChanged("CompensationFactorValue");
            }
        }

        // <summary>
        // grid is designed for large sensors
        // </summary>        
        private Visibility _IsLargeSensor;
        public Visibility IsLargeSensor
        {
            get { return _IsLargeSensor; }
            set
            {
                _IsLargeSensor = value;
                OnPropertyChanged("IsLargeSensor");
            }
        }

        // <summary>
        //  Pressure Compensation Factor ToolTip
        // </summary>
        private string _PressureCompensationFactorToolTip;
        public string PressureCompensationFactorToolTip
        {
            get
            {
                return _PressureCompensationFactorToolTip;
            }
            set
            {
                _PressureCompensationFactorToolTip = value;
                OnPropertyChanged("PressureCompensationFactorToolTip");
            }
        }

        #region Variable(s)

        // <summary>
        // Created instance of device
        // </summary>
        private readonly ClientNDDADevice _Device;

        // <summary>
        // get instance of log.
        // </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();

        // <summary>
        // Created instance of the meter compensations view
        // </summary>
        private readonly MCMeterCompensations _MCMeterCompensations;

        // <summary>
        // Sensor group for the large sensor type
        // </summary>
        private readonly List<string> _LargeSensorGroup = new List<string>
                                                            {  
                                                                "CMF350",
                                                                "CMF350P",
                                                                "E400+ IS",
                                                                "CMF400M",
                                                                "CMFHC2",
                                                                "CMFHC3",
                                                                "CMFHC4"
                                                            };

        // <summary>
        //  Created instance of MCMeterCompensationsData
        // </summary>
        public List<MeterCompensationData> lstMeterCompensationData;

        #endregion

        #region Constructor(s)

        // <summary>
        // View model constructor.
        // </summary>
        public MCMeterCompensationViewModel(ClientNDDADevice device, MCMeterCompensations mcMeterCompensations)
        {
            _Device = device;
            _MCMeterCompensations = mcMeterCompensations;

            lstMeterCompensationData = new List<MeterCompensationData>();
        }

        #endregion

        #region Method(s)

        // <summary>
        // Method is used to read data from the device.
        // </summary>
        public void ReadDataFromDevice()
        {
            string sensorType = string.Empty;

            #region Create Item collection and add Item

            // <summary>
            // create instance of item collection for read MassRateMeterFactor, VolumeRateMeterFactor and DensityFactor
            // </summary>
            var itemList = new ItemCollection();

            // <summary>
            // Adding default items
            // </summary>
            string[] defaultItems = { "MassRateMeterFactor",
                                      "VolumeRateMeterFactor",
                                      "DensityFactor", 
                                      "MassFlowPressureMeterFactor",
                                      "VolumeFlowPressureMeterFactor",
                                      "DensityPressureMeterFactor" };

            // The order of defaultItems fixes the result indexes. resultcollection[0] to [2] fill
            // the meter factor row and [3] to [5] fill the pressure compensation row, so
            // reordering these names swaps grid cells.
            foreach (string defaultItm in defaultItems)
            {
                itemList.Add(new Item(defaultItm));
            }

            // The value is trimmed because Contains compares whole strings exactly and the list
            // entries carry no padding.
            sensorType = _Device.ReadValue<string>("SensorType_Str16").Trim();

            if (!string.IsNullOrEmpty(sensorType))
            {
                // Only large sensors get a seventh item, appended after the six defaults so it
                // lands at index 6. Gas is checked first, so with both features enabled only
                // GasDensityCorrectionFactor is read. With neither enabled, no seventh item is
                // read and CompensationFactorValue keeps its old value.
                if (_LargeSensorGroup.Contains(sensorType))
                {
                    IsLargeSensor = Visibility.Visible;
                    if (_Device.IsFeatureEnabled("Gas"))
                    {
                        itemList.Add(new Item("GasDensityCorrectionFactor"));
                    }
                    else if (_Device.IsFeatureEnabled("Liquid"))
                    {
                        itemList.Add(new Item("LDCorrectionFactor"));
                    }
                }
                else
                {
                    IsLargeSensor = Visibility.Collapsed;
                }
            }
            else
            {
                IsLargeSensor = Visibility.Collapsed;
            }

            #endregion


            ItemValueResultCollection resultcollection;

            DiagnosticInfoCollection diagnosticCollection;

            try
            {
                // <summary>
                // if the data is not read successfully from the device, retry up to 3 times to read the data from the device.
                // </summary>

                var attempts = 0;
                // The condition tests attempts before incrementing it, so the body runs with
                // attempts 0, 1, 2 and 3. That is one read plus three retries, and the log shows
                // those numbers.
                do
                {
                    // <summary>
                    // Action for read MMeterFactor, VolumeRateMeterFactor, DensityFactor, MassFlowPressureMeterFactor, VolumeFlowPressureMeterFactor.
                    // and DensityPressureMeterFactor from the device.
                    // </summary>
                    StatusCode status = _Device.Read(new OperationContext(IOPriority.Background), itemList, out resultcollection, out diagnosticCollection);

                    //Clear all data from lstMeterCompensation.
                    lstMeterCompensationData.Clear();

                    // The list is cleared on every attempt, so if every read fails it stays empty
                    // and UpdateItemSource hides the grid. A good status with results ends the
                    // loop.
                    if (StatusCode.IsGood(status) && resultcollection.Count > 0)
                    {
                        //Add data to the grid collection.
                        lstMeterCompensationData.Add(new MeterCompensationData(_Device.Context.ResourceProvider.GetString("MCMeterFactor"), string.Format("{0:0.00000}", resultcollection[0].Value), string.Format("{0:0.00000}", resultcollection[1].Value), string.Format("{0:0.00000}", resultcollection[2].Value)));
                        // {0:0.00000} gives five decimals: 1 becomes "1.00000" and 0.987654
                        // becomes "0.98765". A value that is not IFormattable, such as a string,
                        // is written unchanged.
                        lstMeterCompensationData.Add(new MeterCompensationData(_Device.Context.ResourceProvider.GetString("PressureCompensationFactor"), string.Format("{0:0.00000}", resultcollection[3].Value), string.Format("{0:0.00000}", resultcollection[4].Value), string.Format("{0:0.00000}", resultcollection[5].Value)));
                        PressureCompensationFactorToolTip = _Device.Context.ResourceProvider.GetString("PressureCompensationFactorToolTip");

                        // <summary>
                        // Compensation factor is increased by 1/the stated percentage.
                        // Therefore the decorrection compensation factor is (1 / CompensationValue).
                        // </summary>
                        if (resultcollection.Count > 6)
                        {
                            float value;
                            // If parsing fails, value stays 0 and the factor shows 1.00000.
                            float.TryParse(resultcollection[6].Value.ToString(), out value);
                            // Turns the percentage into its decorrection factor: 2 gives 1 / 1.02
                            // = 0.98039, and -5 gives 1 / 0.95 = 1.05263. This is float division,
                            // so -100 yields infinity rather than an exception.
                            var intermediateValue = 1 / (1 + (value / 100));
                            CompensationFactorValue = string.Format("{0:0.00000}", intermediateValue);
                        }
                        break;
                    }
                    log.Error($"MCMeterCompensationViewModel.ReadDataFromDevice(): Read device data attampt: {attempts} from the device is failed");
                } while (attempts++ < 3);
            }
            catch (System.Exception ex)
            {
                // The exception is logged and swallowed. UpdateItemSource still runs below, so the
                // grid shows whatever the list holds.
                log.Error($"MCMeterCompensationViewModel.ReadDataFromDevice() {ex}");
            }
            // Runs after success, failure or exception alike, so the grid visibility always
            // follows the list.
            _MCMeterCompensations.UpdateItemSource();
        }

        #endregion

        #region Function(s)

        // <summary>
        // Method is used to update values on the device
        // </summary>
        internal void UpdateDeviceValues(ItemValueResultCollection resultcollection)
        {
            // Expects results in the same positional order as the item list built in
            // ReadDataFromDevice. A collection with fewer than six results throws inside the try,
            // and the error is only logged.
            try
            {
                //Clear all data from lstMeterCompensation.
                lstMeterCompensationData.Clear();

                //Add data to the grid collection.
                lstMeterCompensationData.Add(new MeterCompensationData(_Device.Context.ResourceProvider.GetString("MCMeterFactor"), string.Format("{0:0.00000}", resultcollection[0].Value), string.Format("{0:0.00000}", resultcollection[1].Value), string.Format("{0:0.00000}", resultcollection[2].Value)));
                lstMeterCompensationData.Add(new MeterCompensationData(_Device.Context.ResourceProvider.GetString("PressureCompensationFactor"), string.Format("{0:0.00000}", resultcollection[3].Value), string.Format("{0:0.00000}", resultcollection[4].Value), string.Format("{0:0.00000}", resultcollection[5].Value)));
                PressureCompensationFactorToolTip = _Device.Context.ResourceProvider.GetString("PressureCompensationFactorToolTip");

                if (resultcollection.Count > 6)
                {
                    float value;

                    // <summary>
                    // Compensation factor is increased by 1/the stated percentage.
                    // Therefore the decorrection compensation factor is (1 / CompensationValue).
                    // </summary>
                    float.TryParse(resultcollection[6].Value.ToString(), out value);
                    var intermediateValue = 1 / (1 + (value / 100));
                    CompensationFactorValue = string.Format("{0:0.00000}", intermediateValue);
                }
                // Unlike ReadDataFromDevice, this refresh sits inside the try. An exception
                // therefore leaves the grid showing its previous rows while the list may already
                // be cleared.
                _MCMeterCompensations.UpdateItemSource();
            }
            catch (System.Exception ex)
            {
                log.Error($"MCMeterCompensationViewModel.UpdateDeviceValues() {ex}");
            }
        }
        #endregion
    }

    /// <summary>
    /// Create collection to the grid to display meter compensation 
    /// factor, pressure compensation factor, mass flow correction factor
    /// Volume flow correction factor and density correction factor.
    /// </summary>

    public class MeterCompensationData
    {
        // <summary>
        // Factors string value. i.e Meter compensation factor, Pressure compensation factor.
        // </summary>
        public string FactorStringValue { get; set; }

        // <summary>
        // Values of the Mass flow. i.e Meter compensation factor, Pressure compensation factor.
        // </summary>
        public string MassFlowValue { get; set; }

        // <summary>
        // Values of the Volume flow. i.e Meter compensation factor, Pressure compensation factor.
        // </summary>
        public string VolumnFlowValue { get; set; }

        // <summary>
        // Values of the Density. i.e Meter compensation factor, Pressure compensation factor.
        // </summary>
        public string DensityValue { get; set; }

        public MeterCompensationData()
        {

        }

        /// <summary>
        /// One grid row: a localized label followed by the mass flow, volume flow and density
        /// values as preformatted text.
        /// </summary>
        public MeterCompensationData(string factorStringValue, string massFlowValue, string volumnFlowValue, string densityValue)
        {
            FactorStringValue = factorStringValue;
            MassFlowValue = massFlowValue;
            VolumnFlowValue = volumnFlowValue;
            DensityValue = densityValue;
        }
    }
}
