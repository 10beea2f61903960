/*
 * Works out where the calorific value comes from. It reads five dependent configuration items
 * through the base handler and reports one derived result under the name of the first requested
 * item. If either slot polls calorific value, the value 1 is reported. Otherwise the milliamp
 * input source decides between the milliamp and manual mappings. The status code returned is the
 * one from the dependent read.
 */
namespace ProLink.DA.Modbus
{
    using System;

    using NLog;

    using ProLink.Core;
    using ProLink.Core.Configuration;

    public class CalorificValueSourceReadHandler : ReadHandler
    {
        #region Constructors and Destructors
        public CalorificValueSourceReadHandler(IModbusDataSource dataSource) :
            base(dataSource)
        {
        }
        #endregion

        /// <summary>
        /// Only itemsToRead[0] is used, and only for its name. The result starts Good even if the
        /// dependent read fails, and its value stays unset when the first dependent result has no
        /// value.
        /// </summary>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfoCollection)
        {
            ItemCollection dependentItemCollection = new ItemCollection();
            ItemValueResultCollection newResultCollection = null;
            DiagnosticInfoCollection newdiagnosticInfoCollection = null;
            values = new ItemValueResultCollection();
            diagnosticInfoCollection = new DiagnosticInfoCollection();
            ItemValueResult calorificValueSource = new ItemValueResult(itemsToRead[0].Name, (uint)StatusCode.Good);
            
            // The order of these five items fixes the indexes used below: 0 and 1 are the polled
            // variable codes, 2 and 3 the polling control codes, and 4 the milliamp input source.
            dependentItemCollection.Add(new Item("PolledVariableCode1"));
            dependentItemCollection.Add(new Item("PolledVariableCode2"));
            dependentItemCollection.Add(new Item("PollingControlCode1"));
            dependentItemCollection.Add(new Item("PollingControlCode2"));
            dependentItemCollection.Add(new Item("MilliampInputSource"));

            // Five items go to the base collection read, so it takes its multi-item path and
            // returns results in this same order.
            StatusCode retVal = base.Read(context, dependentItemCollection, out newResultCollection, out newdiagnosticInfoCollection);

            if (newResultCollection[0].Value != null)
            {
                bool retBool = CalorificAssignedtoAnySlot(newResultCollection);
                // With no slot polling calorific value, a milliamp source equal to the
                // calorific-value-input constant selects the milliamp mapping; any other source
                // falls to the manual mapping.
                if (!retBool && newResultCollection[4] != null && Convert.ToInt16(newResultCollection[4].Value) == (int)MassFlowRateUnit.Constants.CalorificValueSourceInputMA)
                {
                    calorificValueSource.Value = (int)CalorificValueSource.Mapping.MilliAmp;
                }
                else if (!retBool)
                {
                    calorificValueSource.Value = (int)CalorificValueSource.Mapping.Manually;
                }
                else
                {
                    calorificValueSource.Value = 1;
                }
            }
            
            values.Add(calorificValueSource);

            return retVal;
        }

        /// <summary>
        /// Returns true when either pair polls calorific value: index 0 checked with index 2, or
        /// index 1 checked with index 3. A pair counts only when both values are present, the
        /// variable code equals the calorific value mapping, and the control code is not the
        /// does-not-poll constant.
        /// </summary>
        private bool CalorificAssignedtoAnySlot(ItemValueResultCollection newResultCollection)
        {
            bool retBool1 = false;
            bool retBool2 = false;

            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null &&
                newResultCollection.Contains("PollingControlCode2") && newResultCollection[2].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[0].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value && 
                    Convert.ToInt32(newResultCollection[2].Value) != (int)CalorificValuePollingMode.Constants.PollControlDoesNotPoll)
                {
                    retBool1 = true;
                }
                else
                {
                    retBool1 = false;
                }
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null &&
                newResultCollection.Contains("PollingControlCode1") && newResultCollection[3].Value != null)
            {
                if (Convert.ToInt32(newResultCollection[1].Value) == (int)CalorificValuePollVariable.Mapping.Calorific_Value 
                    && Convert.ToInt32(newResultCollection[3].Value) != (int)CalorificValuePollingMode.Constants.PollControlDoesNotPoll)
                {
                    retBool2 = true;
                }
                else
                {
                    retBool2 = false;
                }
            }

            if ((retBool1 || retBool2))
            {
                return true;
            }
            else
            {
                return false;
            }


        }



    }
}
