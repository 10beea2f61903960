/*
 * Handles a write of the calorific-value polling source, branching on the written value and on
 * whether the device type code is 0x47. It reads the two slot codes, plus MilliampInputSource for
 * other device types. Value 3 writes 157 to MilliampInputSource and zeroes the polling control
 * code of any slot holding 157. Value 0 zeroes those slots and resets MilliampInputSource to
 * NOT_USED when it held 157. Value 1 performs only that reset. On device type 0x47, values 3 and 1
 * write nothing. The collection overload sends each item through the single-item write.
 */
using System;
using ProLink.Core;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class CalorificValuePollingSourceWriteCommandGen5 : SimpleWriteHartCommand
    {
        private readonly ClearSlotsGen5 _ClearSlots;

        public CalorificValuePollingSourceWriteCommandGen5(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            //Initializing the clear slots class with 157 as we use IS only for gen5
            _ClearSlots = new ClearSlotsGen5(157, _identityChannel);

        }
        public override StatusCode Write(OperationContext context, ItemValue itemToWrite, out ItemResult result, out DiagnosticInfo diagnosticInfo)
        {
            StatusCode returnValue = StatusCode.Good;
            result = new ItemResult(new ItemIdentifier(itemToWrite.Name));
            diagnosticInfo = new DiagnosticInfo();
            ItemResult pollSlotWriteItemResult = null;
            var itemsToRead = new ItemCollection();
            itemsToRead.Add(new Item("PolledVariableCode1"));
            itemsToRead.Add(new Item("PolledVariableCode2"));
            // Because the third item is requested only for other device types, every later use of
            // values[2] is guarded by the same device-type test.
            if (_identityChannel.Identity.DeviceTypeCode != 0x47)
                itemsToRead.Add(new Item("MilliampInputSource"));
            ItemValueResultCollection values = null;
            DiagnosticInfoCollection diagnosticInfo2 = null;
            // values[0] and values[1] are the two slot codes; values[2] is MilliampInputSource and
            // exists only when the device type is not 0x47. A failed read ends the write as Bad.
            returnValue = _identityChannel.Read(context, itemsToRead, out values, out diagnosticInfo2);
            if (!StatusCode.IsGood(returnValue))
            {
                result.StatusCode = (uint)StatusCode.Bad.Code;
                return StatusCode.Bad;
            }


          // Example: value 3 on a device that is not type 0x47, with slot codes 157 and 5, writes
          // 157 to MilliampInputSource, writes 0 to PollingControlCode1 and leaves slot 2 alone.
          // Each write overwrites returnValue, so only the last write's status reaches the final
          // check.
          if (Convert.ToInt32(itemToWrite.Value) == 3 && _identityChannel.Identity.DeviceTypeCode != 0x47)
            {
                returnValue = _identityChannel.Write(context, new ItemValue("MilliampInputSource", 157), out pollSlotWriteItemResult, out diagnosticInfo);
                //Clear the slots
                if (Convert.ToInt16(values[0].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("PollingControlCode1", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                if (Convert.ToInt16(values[1].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("PollingControlCode2", 0), out pollSlotWriteItemResult, out diagnosticInfo);
            }

            // Slots are cleared for value 0 on every device type. The MilliampInputSource test
            // below relies on && short-circuiting, so values[2] is never indexed on type 0x47.
            if (Convert.ToInt32(itemToWrite.Value) == 0)
            {
                //Clear the slots
                if (Convert.ToInt16(values[0].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("PollingControlCode1", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                if (Convert.ToInt16(values[1].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("PollingControlCode2", 0), out pollSlotWriteItemResult, out diagnosticInfo);
                //Reset the IS mode
                if (_identityChannel.Identity.DeviceTypeCode != 0x47 && Convert.ToInt16(values[2].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED), out pollSlotWriteItemResult, out diagnosticInfo);
            }

          // Only this branch copies the write status into result.StatusCode. The other branches
          // leave the result's status as created.
          if (Convert.ToInt32(itemToWrite.Value) == 1 && _identityChannel.Identity.DeviceTypeCode != 0x47)
            {
                //Reset the IS mode
                if (Convert.ToInt16(values[2].Value) == 157)
                    returnValue = _identityChannel.Write(context, new ItemValue("MilliampInputSource", (int)PolledVariableCodes.NOT_USED), out pollSlotWriteItemResult, out diagnosticInfo);
                result.StatusCode = (uint)returnValue.Code;
            }
            // A non-good status collapses to Bad. A value other than 0, 1 or 3 writes nothing and
            // returns the good read status.
            if (!StatusCode.IsGood(returnValue))
                return StatusCode.Bad;
            return returnValue;
        }

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            StatusCode returnValue = StatusCode.Good;
            results = new ItemResultCollection();
            ItemResult result = new ItemResult();
            DiagnosticInfo diagInfo = new DiagnosticInfo();
            diagnosticInfo = new DiagnosticInfoCollection();

            foreach (var item in itemsToWrite)
            {
                // The returned status replaces whatever the single-item write set in
                // result.StatusCode. The status of the last item becomes the method's return
                // value.
                returnValue = Write(context, item, out result, out diagInfo);
                result.StatusCode = returnValue;
                results.Add(result);
            }
            return returnValue;
        }
    }
}
