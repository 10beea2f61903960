using System;
using System.Collections.Generic;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
	/// <summary>
	/// Custom HART Command for AlertSeverity. This command supports write and read-then-write scenarios.
	/// </summary>
	public class AlertSeverityWriteHartCommand : HartCommand
	{
		#region Constructors
		public AlertSeverityWriteHartCommand() { }

		public AlertSeverityWriteHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
			: base(dataSource, tag, config, channel)
		{
		}
		#endregion

		#region Public Methods
		/// <summary>
		/// Executes the command with the items to write.
		/// </summary>
		/// <param name="context">The context for the current operation.</param>
		/// <param name="itemsToWrite">The items and values to write.</param>
		/// <param name="results">The results.</param>
		/// <param name="diagnosticInfo">The diagnostics information.</param>
		/// <returns></returns>
		public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
		{
			// Both writes rebuild Request and Response from _tag, so any parameter values left
			// from an earlier call are dropped.
			Guard.ArgumentNotNull(context, "context");
			Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

			StatusCode statusCode = StatusCode.Good;
			results = new ItemResultCollection();

			var readValues = new Dictionary<string, object>();

			diagnosticInfo = null;

			///// Resolve the references for bitfields.
			// Loop through all items being written.  If one of them is a nested reference of a
			// parent, get the value(s) of the parent(s) to merge with this item's current value
			// to produce the value to write to the device.  The value that was resolved is added
			// to a cache so that we don't read it multiple times.
			foreach (var item in itemsToWrite)
			{
				// Set up results just to be proper. If it all fails, at least they tried...
				var result = new ItemResult(new ItemIdentifier(item.Name));
				results.Add(result);

				// Only items found in ExtendedReply are nibble fields; any other item goes
				// straight to the request by name further down.
				HartParameterTag reference = (HartParameterTag)_tag.ExtendedReply.Find(item.Name);
				if (reference != null)
				{
					// The field's Group names the byte in Reply that holds it, and its Value picks
					// the nibble: 0 for the low four bits, anything else for the high four.
					HartParameterTag parentReference = (HartParameterTag)_tag.Reply.Find(reference.Group);
					if (parentReference != null)
					{
						// Only read the parent value once per write
						if (!readValues.ContainsKey(parentReference.Name))
						{
							ItemValueResultCollection readResults = null;
							DiagnosticInfoCollection readDiagnostics = null;
							ItemCollection itemsToRead = new ItemCollection();
							itemsToRead.Add(new Item(parentReference.Name));

							// The byte is read from the device so the other nibble keeps its
							// current setting. If this read fails, the write stops and that
							// failure is returned.
							statusCode = base.Read(context, itemsToRead, out readResults, out readDiagnostics);
							if (StatusCode.IsGood(statusCode) && readResults.Contains(parentReference.Name))
							{
								int maskedValue = 0;
								int valueToWrite = 0;

								// Worked example: a parent of 0x3A with 5 written to the low
								// nibble gives (0x3A & 0xF0) | 5 = 0x35. Item values above 15
								// spill into the other nibble, since they are not masked.
								if (Convert.ToInt16(reference.Value) == 0)
								{
									// Lower nibble written to lower nibble of parent
									maskedValue = Convert.ToInt16(readResults[parentReference.Name].Value) & 0xF0;
									valueToWrite = Convert.ToInt16(item.Value);
								}
								else
								{
									// Mask out upper nibble of parent
									maskedValue = Convert.ToInt16(readResults[parentReference.Name].Value) & 0x0F;
									valueToWrite = Convert.ToInt16(item.Value) << 4;
								}

								parentReference.Value = (maskedValue | valueToWrite);
								// Caching the merged byte lets a second field in the same byte
								// build on the first, instead of reading the device again and
								// losing the first change.
								readValues.Add(parentReference.Name, parentReference.Value);
							}
							else if (!StatusCode.IsGood(statusCode))
							{
								foreach (var failed in results)
								{
									failed.StatusCode = statusCode.Code;
								}
								return statusCode;
							}
						}
						else
						{
							// Merge the value with the already cached value
							int maskedValue = 0;
							int valueToWrite = 0;

							// Same merge as above, but against the cached byte, so writing both
							// nibbles of one byte in one call gives a single combined value.
							if (Convert.ToInt16(reference.Value) == 0)
							{
								// Lower nibble written to lower nibble of parent
								maskedValue = Convert.ToInt16(readValues[parentReference.Name]) & 0xF0;
								valueToWrite = Convert.ToInt16(item.Value);
							}
							else
							{
								// Mask out upper nibble of parent
								maskedValue = Convert.ToInt16(readValues[parentReference.Name]) & 0x0F;
								valueToWrite = Convert.ToInt16(item.Value) << 4;
							}

							parentReference.Value = (maskedValue | valueToWrite);
							readValues[parentReference.Name] = parentReference.Value;
						}
					}
				}
			}

			Request.Parameters = new HartParameterCollection();
			Response.Parameters = new HartParameterCollection();

			ItemCollection readItems = new ItemCollection();
			foreach (var requestParameter in _tag.Request)
			{
				// A request parameter with a fixed value in the definition is sent unchanged;
				// neither written items nor read values can override it.
				if (requestParameter.Value != null)
				{
					HartParameter tempParameter = new HartParameter(requestParameter.Name, requestParameter.Length, requestParameter.DataType, requestParameter.Value);
					Request.Parameters.Add(tempParameter);
					continue;
				}

				HartParameter parameter = new HartParameter(requestParameter.Name, requestParameter.Length, requestParameter.DataType);

				ItemValue value = null;
				if (itemsToWrite.Contains(requestParameter.Name))
				{
					value = itemsToWrite[requestParameter.Name];
					parameter.Value = value.Value;
				}
				else
				{
					// Not included in the write values. Either in the read values already or need to be read from the device.
					Item iprcItem = new Item(new ItemIdentifier(requestParameter.Name)); // This item may or may not exist in the _tag points
					// Values neither written nor merged are gathered and read in one batch below.
					// The readItems check keeps a name from being queued twice.
					if (!readValues.ContainsKey(requestParameter.Name) && !readItems.Contains(iprcItem))
					{
						readItems.Add(iprcItem);
					}
					else
					{
						parameter.Value = readValues[requestParameter.Name];
					}
				}

				Request.Parameters.Add(parameter);
			}

			if (readItems.Count > 0)
			{
				ItemValueResultCollection readResults = null;
				DiagnosticInfoCollection readDiag = null;
				// If this batch read fails, the command is not sent and the failure is returned.
				statusCode = base.Read(context, readItems, out readResults, out readDiag);
				if (StatusCode.IsGood(statusCode))
				{
					foreach (HartParameter param in Request.Parameters)
					{
						if (readResults.Contains(param.Name))
						{
							param.Value = readResults[param.Name].Value;
						}
					}
				}
				else
				{
					foreach (var failed in results)
					{
						failed.StatusCode = statusCode.Code;
					}
					return statusCode;
				}
			}

			foreach (HartParameterTag reading in _tag.Reply)
			{
				HartParameter tempParameter = new HartParameter(reading.Name, reading.Length, reading.DataType);
				Response.Parameters.Add(tempParameter);
			}

			// Execute the HART command
			statusCode = ExecuteCommand();
			foreach (var result in results)
			{
				// Every item gets the same status, the status of the single device transaction.
				result.StatusCode = statusCode.Code;
			}

			return statusCode;
		}

		/// <summary>
		/// Writes the specified itemToWrite using the specified context.
		/// </summary>
		/// <param name="context">The context for the operation (e.g., Device ID)</param>
		/// <param name="itemToWrite">The item to write via a request/response.</param>
		/// <param name="result">The ItemResult into which the request/response populated values are written.</param>
		/// <param name="diagnosticInfo">The optional diagnostic information.</param>
		/// <returns>Return a StatusCode reflecting the result of the request/response transaction.</returns>
		public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
		{
			ItemValueCollection itemsToWrite = new ItemValueCollection();
			itemsToWrite.Add(itemToWrite);

			StatusCode statusCode = StatusCode.Good;
			result = new ItemResult();
			diagnosticInfo = new DiagnosticInfo();

			ItemResultCollection results = new ItemResultCollection();
			DiagnosticInfoCollection diagnostics = new DiagnosticInfoCollection();
			// The collection overload's status and first result are passed back.
			statusCode = this.Write(context, itemsToWrite, out results, out diagnostics);
			result = results.FirstOrDefault() ?? result;

			return statusCode;
		}
		#endregion

	}

}
