#region

using System;
using System.Data;
using System.Threading;
using System.Windows;
using System.Windows.Forms;

using NLog;

using ProLink.Controls;
using ProLink.Core;
using ProLink.Core.Client;
using ProLink.Core.UI;

using Control = System.Windows.Controls.Control;

#endregion

namespace ProLink.DeviceUI
{
	/// <summary>
	/// Concrete command for the water point (density 2) calibration of the IFT9701 transmitter.
	/// </summary>
	public class IFT9701DoDensity2WaterCalibration : OperationBase
	{
		#region Variables

		private readonly Logger log = LogManager.GetCurrentClassLogger();
		private ProLinkProgressBar _ProLinkProgressBar;
		private IProLinkControl progressBar;
		private IProLinkStatusControl _StatusControl;
		private Thread thread;

		#endregion

		#region Constructors

		/// <summary>
		/// Initializes the local variables.
		/// </summary>
		public IFT9701DoDensity2WaterCalibration(IDeviceWidget deviceDataConfiguration)
			: base(deviceDataConfiguration)
		{
		}

		#endregion Constructors

		#region Methods

		/// <summary>
		/// Invokes the new Thread of execution of Density Calibration action
		/// </summary>
		public override bool Execute()
		{
			// The command does nothing and reports false when this precondition check fails, so no
			// progress controls are shown.
			if (!DeathByStupidity())
			{
				return false;
			}
			IProLinkControl DensityProgessStatus = _DeviceWidget.GetControl("DensityCalProgressStatus");
			if (DensityProgessStatus != null)
			{
				ProLinkStaticTextBlock cntrl = DensityProgessStatus as ProLinkStaticTextBlock;
				if (cntrl != null)
				{
					cntrl.Visible = true;
				}
			}
			progressBar = _DeviceWidget.GetControl("DensityCalProgressBar");
			_ProLinkProgressBar = progressBar as ProLinkProgressBar;
			// No null check here: a widget without a ProLinkProgressBar named
			// DensityCalProgressBar throws before the status is set or the thread starts.
			_ProLinkProgressBar.Visible = true;
			_DeviceWidget.ShowItem("DensityCalProgressStatus");
			_ProLinkProgressBar.UpdateProgressBarValue(0);
			_StatusControl = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
			_StatusControl.SetStatus("StartingCalibration");
			try
			{
				// The reading runs on a background thread so the widget stays responsive during
				// the 100 samples, and the thread does not keep the process alive on exit.
				thread = new Thread(DensityCalProgressBarThread);
				thread.IsBackground = true;
				thread.Start();
			}
			catch(Exception ex)
			{
				// A failure to start the thread is only logged; Execute still returns true.
				log.Error("Execute Exception occured ", ex);
			}
			return true;
		}

		/// <summary>
		/// Open Thread to execute the density calibration
		/// </summary>
		public void DensityCalProgressBarThread()
		{
			// Runs on the worker thread; the status is set from the returned result once all
			// samples are done or the loop exits early.
			var Result = TakeDensityReading();
			_StatusControl = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
			if (Result == true)
			{
				_StatusControl.SetStatus("CalibrationSuccess");
				// Hot items are cleared only on success, so pending edits survive a failed
				// calibration.
				_DeviceWidget.ClearAllHotItems();
			}
			else
			{
				_StatusControl.SetStatus("CalibrationFailure");
			}
		}

		/// <summary>
		/// DensityTakeReading
		/// </summary>
		/// <returns>False if the calibration could not be completed; otherwise true.</returns>
		public bool TakeDensityReading()
		{
			// Starts as true; an empty constants string, an empty density reading, a stopped run
			// or an error sets it false.
			var Result = true;
			double DensPt1Sq = 0.0;
			double DensPt2Sq = 0.0;
			string TempWaterPoints = string.Empty;

			try
			{
				_StatusControl = _DeviceWidget.GetControl("CalibrationStatus") as IProLinkStatusControl;
				_StatusControl.SetStatus("CalibrationInProgress");
				_DeviceWidget.SetValue("PerformDensityWaterCalibration", true);
				double DensityPoint2 = 0.0;
				// Takes 100 density samples and averages them; each pass re-reads the flag, so
				// clearing PerformDensityWaterCalibration from elsewhere stops the run.
				for(var Index = 1; Index <= 100; Index++)
				{
					if (_DeviceWidget.GetValue<bool>("PerformDensityWaterCalibration"))
					{
						if (Index == 1)
						{
							_ProLinkProgressBar.UpdateProgressBarValue(1);
							// The constants string is read once, on the first pass; the first five
							// characters hold point 1 and the next five point 2.
							TempWaterPoints = Device.ReadValue<string>("strSensorDensityCalNumber_Str14", new OperationContext(IOPriority.High));
                            // An empty constants string makes the result false and stops before
                            // any sample is taken.
                            if (string.IsNullOrWhiteSpace(TempWaterPoints))
                            {
                                Result = false;
                                break;
                            }
							var value1 = Convert.ToDouble(TempWaterPoints.Substring(0, 5));
							DensPt1Sq = value1 * value1;

							var value2 = Convert.ToDouble(TempWaterPoints.Substring(5, 5));
							DensPt2Sq = value2 * value2;
						}
						_ProLinkProgressBar.UpdateProgressBarValue(Index);
						var densityValue = Device.ReadValue<string>("Density", new OperationContext(IOPriority.High));
                        // An empty density reading ends the loop without writing anything, and the
                        // result becomes false.
                        if (string.IsNullOrWhiteSpace(densityValue))
                        {
                            Result = false;
                            break;
                        }
						float d;
						// A value that fails to parse leaves d at 0, so that sample contributes
						// sqrt(DensPt1Sq), the point 1 value.
						float.TryParse(densityValue, out d);
						// Maps the reading onto the square-root scale between the two points, e.g.
						// points 100 and 200 give squares 10000 and 40000, and d = 0.5 gives
						// sqrt(0.5 * 30000 + 10000) = 158.1.
						DensityPoint2 = DensityPoint2 + Math.Sqrt(d * (DensPt2Sq - DensPt1Sq) + DensPt1Sq);
						if (Index == 100)
						{
							// On the last pass the running sum becomes the mean of the 100
							// samples.
							DensityPoint2 = DensityPoint2 / 100;
							var NewSquaredDensityPoint2 = DensityPoint2 * DensityPoint2;
							var SquaredDensYPoint1 = DensPt1Sq;
							var k = _DeviceWidget.GetValue<float>("ActualDensity");
							// Scales the squared span above point 1 by 1/k, taken from
							// ActualDensity; k = 0 gives an infinite result.
							DensityPoint2 = Math.Sqrt((NewSquaredDensityPoint2 - SquaredDensYPoint1) * (1 / k) +
								SquaredDensYPoint1);
							string kString;
							// The cast truncates toward zero and the format pads to five digits,
							// e.g. 158.9 becomes "00158"; values over 99999 give more than five
							// digits.
							var calCN2 = (int) DensityPoint2;
							kString = string.Format("{0:00000}", calCN2);
							// Replaces the old point 2 (characters 5 to 9) with the new one and
							// keeps everything from index 10 onwards.
							var strSensorDensityCalNumber = TempWaterPoints.Substring(0, 5) + kString + TempWaterPoints.Substring(10);
							Device.Write("strSensorDensityCalNumber_Str14", strSensorDensityCalNumber);
							_DeviceWidget.SetValue("DensityCalConstantK2", kString);
							_ProLinkProgressBar.UpdateProgressBarValue(0);
							_ProLinkProgressBar.Visible = false;

							IProLinkControl DensityControl = _DeviceWidget.GetControl("DensityCalProgressStatus");
							if (DensityControl != null)
							{
								ProLinkStaticTextBlock cntrl = DensityControl as ProLinkStaticTextBlock;
								if (cntrl != null) cntrl.Visible = false;
							}
							// Publishing EnableState happens only after a full 100-sample run.
							_DeviceWidget.PublishState("EnableState");
						}
					}
					else
					{
						// A cleared flag stops the run: the result becomes false and the progress
						// bar is hidden before the status handler sees the result.
						Result = false;
						_ProLinkProgressBar.UpdateProgressBarValue(0);
						_ProLinkProgressBar.Visible = false;
						break;
					}
				}
				return Result;
			}
			catch(Exception ex)
			{
				log.Error("TakeDensityReading()-DensityPoint2 method thrown the exception.", ex);
				Result = false;
			}
			return Result;
		}

		#endregion Methods
	}
}
