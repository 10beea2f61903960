/*
 * Finishes the gas wizard by asking the user to confirm and then writing the density for
 * calculation back to the device. Execute returns false at once if the user cancels; otherwise it
 * returns the result of WriteReferenceDensity. That method reads GSVDensityForCalculation from the
 * widget's data and converts it to grams per cubic centimetre unless the device takes the value
 * unconverted. It then writes the value to the device item of the same name. The outcome of the
 * write is reported in a message box, while exceptions are only logged.
 */
using System;
using System.Text;
using ProLink.Core;
using GALRAVIO.Device;
using ProLink.MessageBox;
using System.Windows;
using NLog;

namespace ProLink.DeviceUI
{
    public class GasSummaryOperation : SequenceOperationBase, IOperation, IDisposable
    {
        #region private members
        /// <summary>
        /// Receives only the exception message, not the stack trace, when the write path throws.
        /// </summary>
        private readonly Logger log = LogManager.GetCurrentClassLogger();
        #endregion

        #region -   Constructors   -

        public GasSummaryOperation(ProLink.Core.Client.IDeviceWidget deviceDataConfiguration)
            : base(deviceDataConfiguration)
        {
        }

        #endregion

        #region -   Public Operations   -

        public override bool Execute()
        {
            bool status = true;

            if (DeathByStupidity() == true)
            {
                status = WriteReferenceDensity();
            }
            else 
                return false;

            return status;
        }
        #endregion

        #region -   Private Members   -

        private bool WriteReferenceDensity()
        {
            bool returnVal = true;

            try
            {
                // Get the Output of the GasWizarResultMainPage
                object densityforcalculation = null;
                // A missing item leaves the density null.
                Core.Client.DataItem densityForCalculationItem = DeviceDataConfiguration.GetItem("GSVDensityForCalculation");
                String densityUnit = string.Empty;

                if (null != densityForCalculationItem)
                {
                    densityforcalculation = densityForCalculationItem.Value;
                }

                // E-core devices and type code 40 take the widget value's text directly; a null
                // value is sent as an empty string.
                if ((Device.IsFeatureEnabled("ECoreSupported")) || (Device.Identity.DeviceTypeCode == 40))
                {
                    if (densityforcalculation != null)
                        densityUnit = densityforcalculation.ToString();
                }
                else
                {
                    // Formula to convert the density unit for writing to transmitter as GM/CM3 unit
                    object refDensityInUnitCode = null;
                    Device.Read("DensityUnitCode", out refDensityInUnitCode);
                    double val = Convert.ToDouble(densityforcalculation);
                    double gmCM3 = 0d;
                    GalravioUtility.ConvertDensity2GramPerCm3(val, Convert.ToInt32(refDensityInUnitCode), out gmCM3);
                    densityUnit = string.Format("{0:0.00000}", gmCM3);

                    // End of Formula
                }
                
                // A status that is not good leads to the rejection message rather than to an
                // exception.
                StatusCode status = Device.Write("GSVDensityForCalculation", densityUnit);
                string errorMessage = string.Empty;

                if (StatusCode.IsGood(status))
                {
                    string message = ResourceProvider.GetString("TransmittertSuccessfullyUpdated");
                    returnVal = true;
                    ProlinkMessageBox.Show(message,
                    ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Warning);
                    
                }
                else
                {
                    returnVal = false;
                    ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue")
                        + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) 
                        + " \n " + DateTime.Now.ToString()+"\n" + ResourceProvider.GetString("GasConfiguratorContext"),
                        ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Error);
                }
            }
            catch (Exception ex)
            {                
                // Any exception while reading, converting or writing ends here with false and no
                // message to the user.
                log.Error(ex.Message);
                returnVal = false;
            }
            return returnVal;
        }

        /// <summary>
        /// Returns true only when the finish confirmation comes back as OK; any other result gives
        /// false, and Execute then writes nothing.
        /// </summary>
        protected bool DeathByStupidity()
        {
            bool returnVal = false;

            if (ProlinkMessageBox.Show(ResourceProvider.GetString("GasSummaryFinish"),
                                   ResourceProvider.GetString("ProLinkIII"),
                                   MessageBoxButtons.OKCancel, MessageBoxImage.Warning) == MessageBoxResults.OK)
            {
                returnVal = true;
            }

            return returnVal;
        }
        
        #endregion
    }




}
