/*
 * Sets the transmitter clock by writing a date and a time together in one HART command, even when
 * only one of them is requested. Write first reads the current TransmitterDate and TransmitterTime
 * through base.Read. It replaces the date or time part with whatever itemsToWrite supplies,
 * encodes the result into the Day, Month, Year and TransmitterTime request tags, and then runs
 * ExecuteCommand. Each written item receives that final status.
 */
using System;
using System.Linq;
using ProLink.Core.Util;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.HART
{
    #region TransmitterDateTimeWriteCommand

    public class TransmitterDateTimeWriteCommand : SimpleWriteHartCommand
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmitterDateTimeWriteCommand"/> class.
        /// </summary>
        public TransmitterDateTimeWriteCommand()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmitterDateTimeWriteCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public TransmitterDateTimeWriteCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
        }

        #endregion

        #region Public Methods

        public override StatusCode Write(OperationContext context, ItemValueCollection itemsToWrite, out ItemResultCollection results, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToWrite, "itemsToWrite");

            // Starts as Bad but is replaced by the read status straight away.
            StatusCode status = StatusCode.Bad;
            results = new ItemResultCollection();

            diagnosticInfo = null;

            ItemCollection readCollection = new ItemCollection();
            ItemValueResultCollection rvr = null;
            DiagnosticInfoCollection ddi = null;

            readCollection.Add(new Item("TransmitterDate"));
            readCollection.Add(new Item("TransmitterTime"));

            // The current clock supplies defaults for whichever part is not being written. If
            // this read fails, the command is not executed and the read status is returned for
            // every item.
            status = base.Read(context, readCollection, out rvr, out ddi);
            if (!StatusCode.IsGood(status))
            {
                foreach (ItemValue item in itemsToWrite)
                {
                    ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                    result.StatusCode = status;
                    results.Add(result);
                }
                return status;
            }

            // A value that is not a date makes Convert.ToDateTime throw, while a null one converts
            // to DateTime.MinValue.
            DateTime TransmitterDate = Convert.ToDateTime(rvr["TransmitterDate"].Value);
            DateTime TransmitterTime = Convert.ToDateTime(rvr["TransmitterTime"].Value);

            DateTime combinedDateTime = new DateTime(TransmitterDate.Year, TransmitterDate.Month, TransmitterDate.Day, TransmitterTime.Hour, TransmitterTime.Minute, TransmitterTime.Second);
            int day = TransmitterDate.Day;
            int month = TransmitterDate.Month;
            int year = TransmitterDate.Year;

            int hour = TransmitterTime.Hour;
            int minute = TransmitterTime.Minute;
            int second = TransmitterTime.Second;

            // Only the date part of a written TransmitterDate is used and its time of day is
            // ignored; likewise only the time part of a written TransmitterTime is used.
            if (itemsToWrite.Contains("TransmitterDate"))
            {
                DateTime dt = Convert.ToDateTime(itemsToWrite["TransmitterDate"].Value);
                day = dt.Day;
                month = dt.Month;
                year = dt.Year;
            }

            if (itemsToWrite.Contains("TransmitterTime"))
            {
                DateTime dt = Convert.ToDateTime(itemsToWrite["TransmitterTime"].Value);
                hour = dt.Hour;
                minute = dt.Minute;
                second = dt.Second;
            }

            // The date 1990-01-01 only carries the time; TimeOfDay keeps just the hours, minutes
            // and seconds.
            TimeSpan ts = new DateTime(1990, 1, 1, hour, minute, second).TimeOfDay;
            // Encodes seconds since midnight in units of 1/32000 second. For example, 12:30:15 is
            // 45,015 s and gives 1,440,480,000. The largest value, 23:59:59, gives 2,764,768,000,
            // which still fits in a uint.
            uint seconds = Convert.ToUInt32((Convert.ToDouble(ts.TotalSeconds) * 32000));

            Request.Parameters = new HartParameterCollection();

            // The values are assigned to the definition's own request tags, so they stay on those
            // tags after this call until the next write replaces them.
            foreach (HartParameterTag tag in this._tag.Request)
            {
                if (tag.Name == "Day")
                {
                    tag.Value = day;
                }
                if (tag.Name == "Month")
                {
                    tag.Value = month;
                }
                if (tag.Name == "Year")
                {
                    // Stores the year as its distance from 1900, matching the read command: 2024
                    // gives 124.
                    tag.Value = Math.Abs(1900 - year);
                }
                if (tag.Name == "TransmitterTime")
                {
                    tag.Value = seconds;
                }

                // Tags other than the four date fields are sent with whatever Value the definition
                // already holds.
                HartParameter p = new HartParameter(tag.Name, tag.Length, tag.DataType, tag.Value);
                this.Request.Parameters.Add(p);
            }

            // Execute the command on the HART master.
            status = ExecuteCommand();

            // There is no per-item status; each written item gets the status of the single
            // command.
            foreach (ItemValue item in itemsToWrite)
            {
                ItemResult result = new ItemResult(new ItemIdentifier(item.Name));
                result.StatusCode = status;
                results.Add(result);
            }

            return status;
        }

        #endregion
    }

    #endregion
}
