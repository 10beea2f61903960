using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
	/// <summary>
	/// Custom HART Command for Viscosity. This command supports a write scenario.
	/// </summary>
	public class ViscosityHartCommand : HartCommand
	{
		// Value/<tag name> mappings for the request fields
		private readonly string ViscosityType = "TrimPointNumber";
		private readonly string PerformViscosityCalibration = "StartViscosityCalibration";

		#region Constructors
		public ViscosityHartCommand() { }

		public ViscosityHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel) { }
		#endregion

		#region Public Methods

		/// <summary>
		/// Executes an HART command to perform a calibration for Viscosity.
		/// </summary>
		/// <param name="context">Calibration context containing meter address</param>
		/// <param name="itemsToWrite">Calibration values</param>
		/// <param name="results">Calibration results</param>
		/// <param name="diagnosticInfo">Diagnostic error information</param>
		/// <returns>Calibration status code</returns>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
		{
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

			StatusCode statusCode = StatusCode.Bad;

			results = new ItemResultCollection();

			diagnosticInfo = null;

			// Correctly formulated HART command will contain 1 value
			if (itemsToWrite.Count > 0)
			{
				// Write to the associated command fields with the same value
				HartParameterTag trimPointNumberTag = (HartParameterTag)_tag.ExtendedRequest.Find(ViscosityType);
				HartParameterTag performViscosityCalibrationTag = (HartParameterTag)_tag.ExtendedRequest.Find(PerformViscosityCalibration);

				// If either field is missing from the definition, nothing is sent and the status
				// stays Bad.
				if (trimPointNumberTag != null && performViscosityCalibrationTag != null)
				{
					var myConditionalParams = new ItemValueCollection();

					var trimPointValue = new ItemValue(new ItemIdentifier(trimPointNumberTag.Name));
					// The trim point number takes the caller's value.
					trimPointValue.Value = itemsToWrite[0].Value;
					myConditionalParams.Add(trimPointValue);

					var startCalValue = new ItemValue(new ItemIdentifier(performViscosityCalibrationTag.Name));
					startCalValue.Value = itemsToWrite[0].Value; ;
					myConditionalParams.Add(startCalValue);

					ItemResultCollection itemResults = new ItemResultCollection();
					statusCode = base.Write(context, myConditionalParams, out itemResults, out diagnosticInfo);
				}
			}

			return statusCode;
		}

		#endregion
	}

}
