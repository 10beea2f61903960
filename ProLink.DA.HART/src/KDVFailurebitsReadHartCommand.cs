/*
 * Reads one status word from the device and reports each requested item as a single bit of it.
 * Read fetches KDVFailureStatus through base.Read. For each requested name it then looks up the
 * matching Reply tag, whose Value gives the bit number, and tests that bit. If the read fails or
 * returns no value, the result collection stays empty and the read status is returned.
 */
using System;
using System.Linq;
using ProLink.Core.Util;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.HART
{
    internal class KDVFailurebitsReadHartCommand : HartCommand
    {
        #region Constructor

        public KDVFailurebitsReadHartCommand()
        {
        }

        public KDVFailurebitsReadHartCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region Public Methods

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();
            diagnosticInfo = null;

            ItemValueResult result = new ItemValueResult();
            DiagnosticInfo di = new DiagnosticInfo();
            status = base.Read(context, new Item("KDVFailureStatus"), out result, out di);

            if (StatusCode.IsGood(status) && result.Value != null)
            {
                foreach (string item in itemsToRead.Select(x => x.Name))
                {
                    // Each requested name needs a Reply tag with that name; the tag's Value is the
                    // bit index from the definition, not data read from the device.
                    HartParameterTag tag = _tag.Reply.Find(item);
                    ItemValueResult ivr = new ItemValueResult();
                    ivr.Name = item;
                    // The status is converted with Convert.ToInt32, so the full 16-bit word is accepted.
                    ivr.Value = GetBitValue(Convert.ToInt32(result.Value), Convert.ToInt16(tag.Value));
                    values.Add(ivr);
                }
            }

            return status;
        }

        /// <summary>
        /// Builds a one-bit mask from the index and tests whether that bit is set. For example, a
        /// word of 5 (binary 101) with bit 2 gives mask 4 and returns true, while bit 1 gives mask
        /// 2 and returns false.
        /// </summary>
        private bool GetBitValue(int DecimalValue, int BitValue)
        {
            BitValue = (1 << BitValue);
            return ((DecimalValue & BitValue) == BitValue);
        }

        #endregion
    }
}
