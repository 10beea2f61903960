/*
 * Reads up to four polled-variable codes from an offline data source and overwrites each one that
 * equals the configured source value with a replacement code. ClearSourceSlots builds the item
 * list and reads it in one call. Device type 61 adds two extra items unless the vendor code is 38.
 * Each non-null result then goes in turn to WritePolledVariableCode, and the method returns Bad at
 * the first failed read or write.
 */
using System;
using ProLink.Core;

namespace ProLink.DA.Offline
{
	public class ClearSlots
    {
		private readonly OfflineDataSource m_DataSource;
		/// <summary>
		/// The 55 initializer never survives construction, because the only constructor assigns
		/// this field from its argument.
		/// </summary>
		private readonly int SourceValue = 55;

		public ClearSlots(OfflineDataSource dataSource, int sourcevalue) {
			this.m_DataSource = dataSource;
			this.SourceValue = sourcevalue;
		}

		public StatusCode ClearSourceSlots(OperationContext context, DiagnosticInfo diagnosticInfo) {
           
			ItemCollection polledVariableItems = new ItemCollection();
			polledVariableItems.Add(new Item("PolledVariableCode1"));
			polledVariableItems.Add(new Item("PolledVariableCode2"));
			// The two extra items land at result positions 2 and 3, which the checks below index
			// by fixed position.
			if (m_DataSource.Identity.DeviceTypeCode == 61 && m_DataSource.Identity.VendorCode != 38) {
				polledVariableItems.Add(new Item("DEN_PolledVariable_Code3"));
				polledVariableItems.Add(new Item("DEN_PolledVariable_Code4"));
			}
			ItemValueResultCollection polledVariableResults = null;
			DiagnosticInfoCollection polledVariableDiagInfo = null;
			StatusCode rdStatus = m_DataSource.Read(context, polledVariableItems, out polledVariableResults, out polledVariableDiagInfo);

			if (!StatusCode.IsGood(rdStatus)) {
				return StatusCode.Bad;
			}

			// Results are indexed by position 0 to 3, matching the order in which the items were
			// added above.
			if (polledVariableResults.Contains("PolledVariableCode1") && polledVariableResults[0].Value != null) {
				rdStatus = WritePolledVariableCode("PolledVariableCode1",
					Convert.ToInt32(polledVariableResults[0].Value), context, diagnosticInfo);
				if (!StatusCode.IsGood(rdStatus)) {
					return StatusCode.Bad;
				}
			}

			if (polledVariableResults.Contains("PolledVariableCode2") && polledVariableResults[1].Value != null) {
				rdStatus = WritePolledVariableCode("PolledVariableCode2",
					Convert.ToInt32(polledVariableResults[1].Value), context, diagnosticInfo);
				if (!StatusCode.IsGood(rdStatus)) {
					return StatusCode.Bad;
				}
			}

			if (polledVariableResults.Contains("DEN_PolledVariable_Code3") && polledVariableResults[2].Value != null) {
				rdStatus = WritePolledVariableCode("DEN_PolledVariable_Code3",
					Convert.ToInt32(polledVariableResults[2].Value), context, diagnosticInfo);
				if (!StatusCode.IsGood(rdStatus)) {
					return StatusCode.Bad;
				}
			}

			if (polledVariableResults.Contains("DEN_PolledVariable_Code4") && polledVariableResults[3].Value != null) {
				rdStatus = WritePolledVariableCode("DEN_PolledVariable_Code4",
					Convert.ToInt32(polledVariableResults[3].Value), context, diagnosticInfo);
				if (!StatusCode.IsGood(rdStatus)) {
					return StatusCode.Bad;
				}
			}

			// When no value matched, no write happens and this is still the Good status from the
			// read.
			return rdStatus;
        }

		public StatusCode WritePolledVariableCode(String name, int value, OperationContext context, DiagnosticInfo diagnosticInfo) {
			// A value that differs from SourceValue leaves the slot untouched and counts as
			// success.
			if (value == SourceValue) {
				ItemResult itemResult = null;
				// For example, device type 79 is written 250, while device type 61 is written 251.
				int clearedCode = (m_DataSource.Identity.DeviceTypeCode == 76 || m_DataSource.Identity.DeviceTypeCode == 79) ? 250 : 251;
				return m_DataSource.Write(context, new ItemValue(name, clearedCode), out itemResult, out diagnosticInfo);
			}

			return StatusCode.Good;
		}
	}
}
