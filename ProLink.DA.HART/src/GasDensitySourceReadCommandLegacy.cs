/*
 * Answers reads of gas-density polling items by looking up each requested name in this command's
 * reply definition and reporting either a 0/1 flag or a polling slot index. Read creates one
 * PollingGasDensityVariablesLegacy per call. Its constructor reads PolledVariableCode1 and
 * PolledVariableCode2 from the HART data source, so every item in the batch uses the same pair of
 * slot codes. For each item, the tag value is stored in PollingValue before the helper is queried,
 * so callers must set that field first. Requested names with no reply tag still get a result
 * entry, but it has no value or status.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;

namespace ProLink.DA.HART
{
    /// <summary>
    /// Reads the value of number of slots assigned to any polling variable for Gas Density Source
    /// </summary>
    public class GasDensitySourceReadCommandLegacy : HartCommand
    {
        #region Constructors
        /// <summary>
        /// Initializes a new instance of the <see cref="GasDensitySourceReadCommandLegacy"/> class. 
        /// </summary>
        public GasDensitySourceReadCommandLegacy()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="GasDensitySourceReadCommandLegacy"/> class. 
        /// </summary>
        /// <param name="dataSource"></param>
        /// <param name="tag"></param>
        /// <param name="config"></param>
        /// <param name="channel"></param>
        public GasDensitySourceReadCommandLegacy(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        { }
        #endregion

        #region Command methods
        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead,
            out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            diagnosticInfo = new DiagnosticInfoCollection();
            StatusCode statusCode = StatusCode.Good;
            values = new ItemValueResultCollection();
            // Creating the helper starts the device read of both slot codes, so one read serves
            // all items in the loop below.
            PollingGasDensityVariablesLegacy pollingObject = new PollingGasDensityVariablesLegacy(dataSource as HartDataSource);
            foreach (Item item in itemsToRead)
            {
                ItemValueResult res = new ItemValueResult();
                res.Name = item.Name;
                // The entry is added before the tag lookup. This gives every requested name an
                // entry in values, in request order, even when no reply tag matches.
                values.Add(res);

                HartParameterTag tag = _tag.Reply.Find(item.Name);
                if (tag != null)
                {
                    // Bool tags report whether a slot is assigned, as 1 or 0. Other tags report
                    // GetPollingSlot's index: 0, 1 or -1.
                    if (tag.DataType == "Bool")
                    {
                        // Convert.ToInt16 throws on a non-numeric string or a value outside the
                        // short range, which ends the whole read.
                        pollingObject.PollingValue = Convert.ToInt16(tag.Value);
                        bool pollingAssigned = pollingObject.PollingAssignedtoAnySlot();
                        values[item.Name].Value = pollingAssigned ? 1 : 0;
                        values[item.Name].StatusCode = statusCode;
                    }
                    else
                    {
                        pollingObject.PollingValue = Convert.ToInt16(tag.Value);
                        values[item.Name].Value = pollingObject.GetPollingSlot ();
                        values[item.Name].StatusCode = statusCode;
                    }
                }
            }
            return statusCode;

        }
        #endregion

    }

    /// <summary>
    /// To determine whether gas density source is assigned to the polling variable code
    /// </summary>
    public class PollingGasDensityVariablesLegacy
    {
        #region Fields
        /// <summary>
        /// Replaced by the data-source result in the constructor. The queries index it by position:
        /// 0 for PolledVariableCode1 and 1 for PolledVariableCode2, matching the request order in
        /// ReadPolledVariables.
        /// </summary>
        private ItemValueResultCollection newResultCollection = new ItemValueResultCollection();
        /// <summary>
        /// The code that GetPollingSlot compares each slot against; it must be set before that
        /// call.
        /// </summary>
        public int PollingValue;
        readonly private HartDataSource _HartDataSource;
        #endregion

        #region Constructors
        /// <summary>
        /// Reads the polled variables frm the Gen 5 
        /// </summary>
        /// <param name="HartDataSource"></param>
        public PollingGasDensityVariablesLegacy(HartDataSource HartDataSource)
        {
            _HartDataSource = HartDataSource;
            // The slot codes are read once, here, so later device changes are not seen by this
            // instance.
            ReadPolledVariables();
        }
        #endregion

        #region Methods
        /// <summary>
        /// To determine whether gas density source is assigned at least to one polling slot
        /// </summary>
        /// <returns></returns>
        public bool PollingAssignedtoAnySlot()
        {
            bool isBetween_Slot1 = false;
            bool isBetween_Slot2 = false;

            // The name check confirms the code was returned before its position is read; a null
            // value leaves the slot counted as unassigned.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null)
            {
                // A slot counts only when its value converts to exactly 178. For example, slots
                // {178, 5} give true and {5, 6} give false.
                isBetween_Slot1 = (Convert.ToInt32(newResultCollection[0].Value)  == 178);
            }

            if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null)
            {
                isBetween_Slot2 = (Convert.ToInt32(newResultCollection[1].Value) == 178);
            }
            if (isBetween_Slot1 | isBetween_Slot2)
                return true;
            return false;
        }

        public int GetPollingSlot()
        {
            // Slot 1 is tested first, so when both slots hold PollingValue the result is 0. With
            // PollingValue 5, slots {7, 5} give 1 and {9, 9} give -1.
            if (newResultCollection.Contains("PolledVariableCode1") && newResultCollection[0].Value != null && Convert.ToInt32(newResultCollection[0].Value) == PollingValue)
            {
                return 0;
            }
            else if (newResultCollection.Contains("PolledVariableCode2") && newResultCollection[1].Value != null && Convert.ToInt32(newResultCollection[1].Value) == PollingValue)
            {
                return 1;
            }
            return -1;
        }

        void ReadPolledVariables()
        {
            //For Gen 5
            DiagnosticInfoCollection diag = new DiagnosticInfoCollection();
            ItemCollection newItemCollection = new ItemCollection();
            newItemCollection.Add(new Item("PolledVariableCode1"));
            newItemCollection.Add(new Item("PolledVariableCode2"));
            // Results come back in the order requested, which the positional indexes in the
            // queries rely on.
            _HartDataSource.Read(new OperationContext(), newItemCollection, out newResultCollection, out diag);
        }

        #endregion

    }
}
