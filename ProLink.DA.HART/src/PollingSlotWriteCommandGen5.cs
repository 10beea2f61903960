/*
 * Assigns a polling source to one of the device's polled-variable slots. The written item's value
 * selects the slot (0 to 3), and the source code is the reply definition's value for the same item
 * name. A ClearSlotsGen5 helper first clears that code from the slots it reads: only two slots
 * unless the device type code is 61. The chosen slot is written only after that clear succeeds.
 * Reads are not supported and throw.
 */
using ProLink.Core;
using ProLink.Core.Util;
using System;
using GalravioDAHartDLLLib;

namespace ProLink.DA.HART
{
    public class PollingSlotWriteCommandGen5 : HartCommand
    {
        /// <summary>
        /// Set by the four-argument constructor, which Write relies on.
        /// </summary>
        private readonly ClearSlotsGen5 _ClearSlots;

        public PollingSlotWriteCommandGen5()
            : base()
        {
        }

        public PollingSlotWriteCommandGen5(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // PVC_TEMPERATURE is only the starting source; Write replaces it before each clear.
            _ClearSlots = new ClearSlotsGen5((int)PolledVariableCodes.PVC_TEMPERATURE, _hartDataSource);
        }

        #region IWrite Members

        public override  StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.ArgumentNotNull(itemToWrite, "itemToWrite");

            StatusCode statusCode = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo();

            // The reply definition's entry for this item name supplies the source code. If there
            // is none, Write returns Bad without any device access.
            var v = _tag.Reply.Find(itemToWrite.Name);

            if (v != null)
            {
                // The helper receives the code converted to Int16, while the slot write below
                // sends v.Value as it is.
                _ClearSlots.SourceValue = Convert.ToInt16(v.Value);

                // Clearing runs first and follows ClearSlotsGen5 rules: HTG and CMFF slots become
                // NOT_ASSIGNED, and others become NOT_USED.
                result.StatusCode = _ClearSlots.ClearSourceSlots(context, diagnosticInfo).Code;

                // A failed clear returns Bad before the target slot is written.
                if (result.StatusCode != StatusCode.Good)
                {
                    return StatusCode.Bad;
                }

                ItemResult result2 = null;
                // Example: value 0 with a reply entry of code X clears X from the slots read, then
                // writes X to PolledVariableCode1. Values outside 0 to 3 return Bad after the
                // clear has already run.
                if (Convert.ToInt16(itemToWrite.Value) == 0)
                {
                    return _hartDataSource.Write(context, new ItemValue("PolledVariableCode1", v.Value), out result2, out diagnosticInfo);
                }
                else if (Convert.ToInt16(itemToWrite.Value) == 1)
                {
                    return _hartDataSource.Write(context, new ItemValue("PolledVariableCode2", v.Value), out result2, out diagnosticInfo);
                }
                else if (Convert.ToInt16(itemToWrite.Value) == 2)
                {
                    // Slots 3 and 4 are written here even on devices whose clear step did not read
                    // them.
                    return _hartDataSource.Write(context, new ItemValue("DEN_PolledVariable_Code3", v.Value), out result2, out diagnosticInfo);
                }
                else if (Convert.ToInt16(itemToWrite.Value) == 3)
                {
                    return _hartDataSource.Write(context, new ItemValue("DEN_PolledVariable_Code4", v.Value), out result2, out diagnosticInfo);
                }
            }

            return StatusCode.Bad;
        }


        /// <summary>
        /// Each item goes through the single-item Write, whose returned status replaces that item's
        /// result status. Only the last item's status is returned.
        /// </summary>
        public override  StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode statusCode = StatusCode.Good;
            results = new ItemResultCollection();
            ItemResult result = new ItemResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var itemToWrite in itemsToWrite)
            {
                statusCode = this.Write(context, itemToWrite, out result, out diagInfo);

                result.StatusCode = statusCode;
                results.Add(result);
            }
            return statusCode;
        }
        #endregion


        #region IRead Members

        /// <summary>
        /// Reading is not supported by this command; both Read overloads throw.
        /// </summary>
        public override  StatusCode Read(OperationContext context, Item itemToRead, out ItemValueResult resultValue, out DiagnosticInfo diagnosticInfo)
        {
            throw new NotImplementedException();
        }

        public override  StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            throw new NotImplementedException();
        }
        #endregion
    }

}
