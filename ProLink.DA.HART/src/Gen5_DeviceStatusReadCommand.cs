/*
 * Turns the NE107AlertSummary bit field into a single status code. Read fetches that one tag
 * through Ux with a fresh context. Every requested item then gets the same code derived from it,
 * each marked Good, and the method returns the read's status.
 */
using System;
using ProLink.Core;
using ProLink.Core.Configuration;
using ProLink.Core.Util;

namespace ProLink.DA.HART
{
    public class Gen5_DeviceStatusReadCommand : HartCommand
    {
        public Gen5_DeviceStatusReadCommand()
        {
        }

        public Gen5_DeviceStatusReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }


        #region IReadOperation Members

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");
            StatusCode result = StatusCode.Good;

            values = new ItemValueResultCollection();
            ItemValueResultCollection readValues = new ItemValueResultCollection();
            diagnosticInfo = new DiagnosticInfoCollection();

            ItemCollection itemsToReadSource = new ItemCollection();
            Item tag = new Item("NE107AlertSummary");
            itemsToReadSource.Add(tag);

            result = Ux.Read(new OperationContext(), itemsToReadSource, out readValues, out diagnosticInfo);

            foreach (Item i in itemsToRead)
            {
                ItemValueResult r = new ItemValueResult(new ItemIdentifier(i.Name));
                // A missing summary value is written back as 0, and that leads to a code of 0.
                if (readValues["NE107AlertSummary"].Value == null)
                {
                    readValues["NE107AlertSummary"].Value = 0;
                }
                UInt16 value = Convert.ToUInt16(readValues["NE107AlertSummary"].Value);
                r.Value = 0;
                // Bits are tested from the lowest up and the first hit wins: bit 0 or 1 gives 6,
                // bit 2 gives 5, bit 3 gives 4, bit 4 gives 7, and none of these gives 0. For
                // example, 0x0C has bits 2 and 3 set and yields 5.
                if ((0x1 == (value & 0x1)) || (0x2 == (value & 0x2)) || (0x3 == (value & 0x3)))
                {
                    r.Value = 6;
                }
                else if (0x4 == (value & 0x4))
                {
                    r.Value = 5;
                }
                else if (0x8 == (value & 0x8))
                {
                    r.Value = 4;
                }
                else if (0x10 == (value & 0x10))
                {
                    r.Value = 7;
                }
                r.StatusCode = StatusCode.Good;
                values.Add(r);
            }

            return result;
        }

        #endregion
    }
}
