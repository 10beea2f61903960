/*
 * Reports the calorific-value polling source and the slot positions of source variables. Each
 * item's source code comes from the command definition's reply entry. Non-Bool items take their
 * slot from GetPollingSlot. The Bool item CalorificValueSource also reads MilliampInputSource and
 * yields 1 when the code is in a slot, 3 when it is not but MilliampInputSource is 157, and 0
 * otherwise. One PollingVariables helper is shared by all items.
 */
using System;
using System.Linq;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class PollingSourceGen5ReadCommandForCalorificValue : HartCommand
    {
        public PollingSourceGen5ReadCommandForCalorificValue()
        {
        }

        public PollingSourceGen5ReadCommandForCalorificValue(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode returnValue = StatusCode.Good;
            values = new ItemValueResultCollection();
            PollingVariables  PollingVariable = new PollingVariables(_identityChannel);
            foreach (var item in itemsToRead)
            {
                var itemResult = new ItemValueResult();
                itemResult.Name = item.Name;
                values.Add(itemResult);
                var tagInfo = _tag.Reply.Find(item.Name);
                if (tagInfo == null) continue;

                if (tagInfo.DataType == "Bool")
                {
                    // diagnosticInfo is replaced for each Bool item, so only the last Bool item's
                    // read diagnostics reach the caller.
                    diagnosticInfo = new DiagnosticInfoCollection();
                    var itemsToRead2 = new ItemCollection();
                    itemsToRead2.Add(new Item("MilliampInputSource"));
                    ItemValueResultCollection values2 = new ItemValueResultCollection();
                    // The read uses a new OperationContext rather than the caller's. Its status
                    // replaces returnValue, which later items copy as their status and which the
                    // method returns.
                    returnValue = _identityChannel.Read(new OperationContext(), itemsToRead2, out values2, out diagnosticInfo);

                    // A failed read or a null value leaves the Bool item with no value or status.
                    if (StatusCode.IsGood(returnValue) && values2[0].Value != null)
                    {
                        if (item.Name == "CalorificValueSource")
                        {
                            PollingVariable.PollingValue = Convert.ToInt16(tagInfo.Value);
                            var result = PollingVariable.PollingAssignedtoAnySlot();
                            // Example: with the code in no slot, a MilliampInputSource of 157
                            // gives 3 and a MilliampInputSource of 5 gives 0. With the code in a
                            // slot, the result is 1 whatever MilliampInputSource holds.
                            if (!result && values2.Contains("MilliampInputSource") && values2["MilliampInputSource"].Value != null)
                            {
                                if (Convert.ToInt16(values2["MilliampInputSource"].Value) == 157) //Mode= Pollied HCF_PV
                                    values[item.Name].Value = 3;  // HCF_PV
                                else
                                    values[item.Name].Value = 0; //Digital
                            }
                            else if (!result)
                                values[item.Name].Value = 0; //Digital
                            else
                                values[item.Name].Value = 1; //HCF_PV

                            values[item.Name].StatusCode = (uint)returnValue.Code;
                        }
                    }
                }
                else
                {
                    PollingVariable.PollingValue = Convert.ToInt16(tagInfo.Value);
                     (values[item.Name]).Value = PollingVariable.GetPollingSlot();
                    // Non-Bool items take returnValue as their status, so they carry the status of
                    // the most recent MilliampInputSource read, if an earlier Bool item made one.
                    values[item.Name].StatusCode = (uint)returnValue.Code;
                }
            }
            return returnValue;
        }
    }
}
