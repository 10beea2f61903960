using ProLink.Core;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Reads the Temperature and Pressure Polling source
    /// </summary>
    public class PollingSourceGen5ReadCommand : HartCommand
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="PollingSourceGen5ReadCommand"/> class. 
        /// </summary>
        public PollingSourceGen5ReadCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PollingSourceGen5ReadCommand"/> class. 
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="tag"></param>
        /// <param name="config"></param>
        /// <param name="channel"></param>
        public PollingSourceGen5ReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { }
        #endregion

        #region Command methods
        /// <summary>
        /// Reads the specified items.
        /// </summary>
        /// <param name="context">An object that represents the context of the operation.</param>
        /// <param name="itemsToRead">The items to read.</param>
        /// <param name="values">The values of the items that were read.</param>
        /// <param name="diagnosticInfo">An object containing vendor-specific diagnostic information.</param>
        /// <returns>A status code indicating success or failure.</returns>
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            // Reads both polling slots once in its constructor, before any item is handled.
            PollingVariables pollingObject = new PollingVariables(dataSource as HartDataSource);
            foreach (Item item in itemsToRead)
            {

                ItemValueResult res = new ItemValueResult();
                res.Name = item.Name;
                values.Add(res);

                HartParameterTag tag = _tag.Reply.Find(item.Name);
                if (tag != null)
                {
                    // "Bool" items get a source code (0 to 3); other items get a polling slot
                    // index as in GetPollingSlot.
                    if (tag.DataType == "Bool")
                    {
                        //For Gen 5
                        diagnosticInfo = new DiagnosticInfoCollection();
                        ItemCollection newItemCollection = new ItemCollection();
                        ItemValueResultCollection newResultCollection = new ItemValueResultCollection();
                        newItemCollection.Add(new Item("EnableUseExternalTempForCalcs"));
                        newItemCollection.Add(new Item("MilliampInputSource"));
                        newItemCollection.Add(new Item("EnableCoriolisPressureComp"));
                        // The result indices 0, 1 and 2 used below depend on this request order of
                        // temperature flag, milliamp source and pressure flag. A failed read
                        // leaves the item without a value, and the status is returned for the
                        // whole call.
                        statusCode = dataSource.Read(new OperationContext(), newItemCollection, out newResultCollection, out diagnosticInfo);
                        if (StatusCode.IsGood(statusCode))
                        {
                            // && binds tighter than ||, so the null and Contains checks guard only
                            // "TemparatureSource_Gen5"; "TemparatureSource" always enters this
                            // branch.
                            if (newResultCollection.Contains("EnableUseExternalTempForCalcs") && newResultCollection[0].Value != null && item.Name == "TemparatureSource_Gen5" || item.Name == "TemparatureSource")

                            {
                                if (!Convert.ToBoolean(newResultCollection[0].Value))
                                {
                                    // Source codes: 0 none, 1 a polling slot, 2 external
                                    // temperature off, 3 milliamp input. The temperature write
                                    // commands accept the same codes.
                                    values[item.Name].Value = 2; //Fire no hart command if Use External Temperature is set to No
                                }
                                else
                                {
                                    // Which code is searched for depends on
                                    // PollingAssignedtoAnySlot in the PollingVariables class.
                                    pollingObject.PollingValue = Convert.ToInt16(tag.Value);
                                    bool pollingAssigned = pollingObject.PollingAssignedtoAnySlot();
                                    if (pollingAssigned == false)
                                    {
                                        if (newResultCollection.Contains("MilliampInputSource") && newResultCollection["MilliampInputSource"].Value != null)
                                        {
                                            // Milliamp source code 55 is the same code the
                                            // temperature write commands pass to clear the slots,
                                            // so here it marks temperature taken from the milliamp
                                            // input.
                                            if (Convert.ToInt16(newResultCollection["MilliampInputSource"].Value) == (int)PolledVariableCodes.PVC_TEMPERATURE)
                                                values[item.Name].Value = 3; //Fire WriteHart Command when  Polling is not selected
                                            else
                                                values[item.Name].Value = 0; //Fire no Command When polling is not selected
                                        }
                                        else
                                            values[item.Name].Value = 0; //Fire no hart command while Polling is not assigend
                                    }
                                    else
                                        values[item.Name].Value = 1;// Fire no hart command if Polling is Selected for Temp
                                    // Set only when the external flag is on; the "external off"
                                    // branch leaves the status unset.
                                    values[item.Name].StatusCode = statusCode;
                                }
                            }

                            // Pressure uses 0, not 2, when its external flag is off, so the codes
                            // differ between temperature and pressure.
                            if (newResultCollection.Contains("EnableCoriolisPressureComp") && newResultCollection[2].Value != null && item.Name == "PressureSource")
                            {
                                if (!Convert.ToBoolean(newResultCollection[2].Value))
                                {
                                    values[item.Name].Value = 0; //Fire no hart command if Use External Pressure is set to No
                                }
                                else
                                {
                                    pollingObject.PollingValue = Convert.ToInt16(tag.Value);
                                    bool pollingAssigned = pollingObject.PollingAssignedtoAnySlot();
                                    if (pollingAssigned == false)
                                    {
                                        if (newResultCollection.Contains("MilliampInputSource") && newResultCollection["MilliampInputSource"].Value != null)
                                        {
                                            // For pressure the milliamp input must hold code 53 to
                                            // report 3.
                                            if (Convert.ToInt16(newResultCollection["MilliampInputSource"].Value) == (int)PolledVariableCodes.PVC_PRESSURE)
                                                values[item.Name].Value = 3; //Fire WriteHart Command when  Polling is not selected
                                            else
                                                values[item.Name].Value = 0; //Fire no Command When polling is not selected
                                        }
                                        else
                                            values[item.Name].Value = 0; //Fire no hart command while Polling is not assigend
                                    }
                                    else
                                        values[item.Name].Value = 1;// Fire no hart command if Polling is Selected for Pressure
                                    values[item.Name].StatusCode = statusCode;
                                }
                            }
                        }
                    }
                    else
                    {
                        //For other Polling Slots
                        pollingObject.PollingValue = Convert.ToInt16(tag.Value);
                        // -1 means neither polling slot holds the tag's code.
                        values[item.Name].Value = pollingObject.GetPollingSlot();
                        values[item.Name].StatusCode = statusCode;
                    }
                }
            }
            // Holds the status of the last dataSource read, so a failure on an earlier item can be
            // hidden by a later good read.
            return statusCode;

        }
        #endregion
    }
}
