/*
 * Asks the user to confirm finishing the gas summary, then writes the widget's reference density
 * to the device's GasDensityatLine item and reports the outcome in a message box. Execute gates
 * the write on that confirmation. WriteReferenceDensity picks the format of the written value by a
 * device feature flag and turns every failure, thrown exceptions included, into a false result.
 */
using System;
using System.Windows;
using GALRAVIO.Device;
using NLog;
using ProLink.MessageBox;
using ProLink.Core;
using ProLink.Core.Client;

namespace ProLink.DeviceUI
{
	/// <summary>
	/// This operation writes values calculated from the APM Gas Density Wizard context 
	/// to the device.  
	/// </summary>
	public class APMGasSummaryOperation : SequenceOperationBase
	{
		/// <summary>
		/// Only the exception message is logged; the stack trace is not.
		/// </summary>
		private readonly Logger log = LogManager.GetCurrentClassLogger();

		public APMGasSummaryOperation(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		public override bool Execute()
		{
			bool isSuccess = true;

			// Cancelling the confirmation returns false before anything is written to the device.
			if (DeathByStupidity())
			{
				isSuccess = WriteReferenceDensity();
			}
			else
			{
				return false;
			}

			return isSuccess;
		}

		private bool WriteReferenceDensity()
		{
			bool returnValue = true;
			try
			{

				object refDensityObj = null;
				// A missing item and an item with a null value both end in the exception thrown
				// below, which the catch turns into an error box and false.
				DataItem gsvItem = DeviceDataConfiguration.GetItem("GSVDensityForCalculation_APM");
				string value = string.Empty;

				if (gsvItem != null)
				{
					refDensityObj = gsvItem.Value;
				}

				if (refDensityObj == null)
				{
					throw new InvalidOperationException("Reference density is not available.");
				}

				// With ECoreSupported the stored value is sent as its own text. Otherwise it is
				// converted from the device's current density unit to g/cm3 and formatted to five
				// decimals, so 0.0012345678 becomes "0.00123".
				if (refDensityObj != null && Device.IsFeatureEnabled("ECoreSupported"))
				{
					value = refDensityObj.ToString();
				}
				else
				{
					object densityUnits = null;
					Device.Read("DensityUnitCode", out densityUnits);
					double refDensity = Convert.ToDouble(refDensityObj);

					double newRefDensity = 0;

					GalravioUtility.ConvertDensity2GramPerCm3(refDensity, Convert.ToInt32(densityUnits), out newRefDensity);

					value = string.Format("{0:0.00000}",newRefDensity);
				}


				// The value always goes out as a string, whichever branch produced it.
				StatusCode wStatus = Device.Write("GasDensityatLine",value);

				if (StatusCode.IsGood(wStatus))
				{
					string message = ResourceProvider.GetString("TransmittertSuccessfullyUpdated"); 
					returnValue = true;
					// noisy interferace use blocking message box
					ProlinkMessageBox.Show(message, ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Exclamation);
				}
				else
				{
					returnValue = false;
					ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + "\n\n" + ResourceProvider.GetString(Device.WriteProtectionErrorMessage.GetWriteProtectionErrorMessage()) + " \n " + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("GasConfiguratorContext"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
				}
			}
			catch (Exception ex)
			{
				// An exception is logged and reported, and the caller sees failure.
				log.Error(ex.Message);
				returnValue = false;
				ProlinkMessageBox.Show(ResourceProvider.GetString("TransmitterRejectedValue") + " \n " + DateTime.Now.ToString() + "\n" + ResourceProvider.GetString("GasConfiguratorContext"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OK, MessageBoxImage.Hand);
			}

			return returnValue;

		}

		/// <summary>
		/// Shows an OK/Cancel confirmation and returns true only when the user picks OK.
		/// </summary>
		protected bool DeathByStupidity()
		{
			bool isOK = false;
			if (ProlinkMessageBox.Show(ResourceProvider.GetString("GasSummaryFinish"), ResourceProvider.GetString("ProLinkIII"), MessageBoxButtons.OKCancel, MessageBoxImage.Exclamation) == MessageBoxResults.OK)
			{
				isOK = true;
			}
			return isOK;
		}


	}
}
