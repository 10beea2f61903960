/*
 * Answers a request with one text flag that is "True" when either of two out-of-range bits, read
 * through the inherited bitwise handler, is set. The status returned is the one from that
 * underlying two-item read.
 */
using ProLink.Core;

namespace ProLink.DA.Modbus
{
    /// <summary>
    /// Class that reads Corrected Time Period signal.
    /// </summary>
    public class CorrectedTimePeriodSignalOutofRangeReadHandler : BitwiseIndexReadHandler
    {
        /// <summary>
        /// Construcor for class. 
        /// </summary>
        /// <param name="dataSource">IModbusDataSource</param>
        public CorrectedTimePeriodSignalOutofRangeReadHandler(IModbusDataSource dataSource)
            : base(dataSource)
        {
            
        }
        /// <summary>
        /// Function to read Corrected Time Period Signal.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection tempItems = new ItemCollection();
            ItemValueResultCollection tempResultCollection = null;
            DiagnosticInfoCollection tempDiagnosticInfoCollection = null;
            StatusCode tempStatusCode;

            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();

            // The answer takes the caller's first item name so it can be matched back to the
            // request; any further requested items get no result.
            ItemValueResult result = new ItemValueResult(itemsToRead[0].Name);

            // Both names go to the inherited bitwise read in one call, and the value returned for
            // each name is converted to a boolean below.
            tempItems.Add(new Item("0_CorrectedTimePeriodAverageOutofRange"));
            tempItems.Add(new Item("1_CorrectedTimeStabilityAverageOutofRange"));


            tempStatusCode = base.Read(context, tempItems, out tempResultCollection, out tempDiagnosticInfoCollection);

            bool correctedTimePeriodOutofRangeAny = false;

            // Both entries must exist and be non-null; if either is missing the flag stays false,
            // even when the other bit is set.
            if(tempResultCollection.Count > 0 && tempResultCollection.Contains("0_CorrectedTimePeriodAverageOutofRange") && tempResultCollection["0_CorrectedTimePeriodAverageOutofRange"].Value != null && tempResultCollection.Contains("1_CorrectedTimeStabilityAverageOutofRange") && tempResultCollection["1_CorrectedTimeStabilityAverageOutofRange"].Value != null)
            {
                bool correctedTimePeriodOutofRange = System.Convert.ToBoolean(tempResultCollection["0_CorrectedTimePeriodAverageOutofRange"].Value);
                bool correctedTimeStabilityAverageOutofRange = System.Convert.ToBoolean(tempResultCollection["1_CorrectedTimeStabilityAverageOutofRange"].Value);

                if(correctedTimePeriodOutofRange || correctedTimeStabilityAverageOutofRange)
                {
                    correctedTimePeriodOutofRangeAny = true;
                }
            }


            // bool.ToString gives "True" or "False", so callers receive text, not a boolean; for
            // example, bit values 0 and 1 yield "True".
            result.Value = correctedTimePeriodOutofRangeAny.ToString();
            values.Add(result);

            // A bad status from the bit reads is passed through even though the value was still
            // filled in.
            return tempStatusCode;
        }
    }
}
