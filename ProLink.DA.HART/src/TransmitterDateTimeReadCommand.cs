/*
 * Reads the transmitter's clock with a single HART command and turns the reply's Day, Month, Year
 * and TransmitterTime fields into DateTime values. The constructor prepares the reply parameter
 * list. Read runs ExecuteCommand, then scans Response.Parameters, keeping the four date fields
 * aside and passing every other reply field through as its own result. Requested TransmitterDate
 * and TransmitterTime results are then filled from those fields, and the command status is
 * returned whatever the parsing does.
 */
using System;
using ProLink.Core.Util;
using NLog;
using ProLink.Core;
using ProLink.Core.Configuration;

namespace ProLink.DA.HART
{
    #region TransmitterDateTimeReadCommand

    public class TransmitterDateTimeReadCommand : SimpleReadHartCommand
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="TransmitterDateTimeReadCommand"/> class.
        /// </summary>
        /// <param name="dataSource">The data source.</param>
        /// <param name="tag">The tag.</param>
        /// <param name="config">The configuration.</param>
        /// <param name="channel">The channel.</param>
        public TransmitterDateTimeReadCommand(IDataSource dataSource, HartCommandDefinition tag, HartConfiguration config, IChannel channel)
            : base(dataSource, tag, config, channel)
        {
            // Set once here, so every Read on this instance reads values from the same reply
            // parameter objects.
            Response.Parameters = GetReadParameterCollection();
        }

        #endregion

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        #region Public Methods

        public override StatusCode Read(OperationContext context, ItemCollection itemsToRead, out ItemValueResultCollection values, out DiagnosticInfoCollection diagnosticInfo)
        {
            Guard.ArgumentNotNull(context, "context");
            Guard.CollectionNotNullOrEmpty(itemsToRead, "itemsToRead");

            StatusCode status = StatusCode.Good;
            values = new ItemValueResultCollection();

            diagnosticInfo = null;

            foreach (Item item in itemsToRead)
            {
                // One result per requested name is added before execution, so each requested item
                // appears in the output even if it is never filled.
                values.Add(new ItemValueResult(item.Name));
            }

            // Execute the command on the HART master.
            status = ExecuteCommand();

            // -1 marks a field the reply did not supply; if Day, Month or Year stays at -1, the
            // DateTime constructor below throws, and the error is logged.
            int day = -1;
            int month = -1;
            int year = -1;
            double seconds = -1;

            foreach (HartParameter param in this.Response.Parameters)
            {
                if (param != null)
                {
                    ItemValueResult result = new ItemValueResult();
                    result.Name = param.Name;

                    if (param.Name == "Day")
                    {
                        day = Convert.ToInt16(param.Value);
                    }
                    else if (param.Name == "Month")
                    {
                        month = Convert.ToInt16(param.Value);
                    }
                    else if (param.Name == "Year")
                    {
                        // The reply carries the year as an offset from 1900: a raw 124 becomes
                        // 2024.
                        year = 1900 + Convert.ToInt16(param.Value);
                    }
                    else if (param.Name == "TransmitterTime")
                    {
                        // A raw time count, converted further down by dividing by 32000.
                        seconds = Convert.ToDouble(param.Value);
                    }
                    else
                    {
                        // Reply fields other than the four date fields are passed through; a
                        // requested name that is also such a field therefore appears twice, once
                        // empty and once with its value.
                        result.Value = param.Value;
                        values.Add(result);
                    }
                }
            }

            // The date is rebuilt for each result, so an invalid date throws once per result and
            // is logged without stopping the loop; the affected results keep a null value.
            foreach (ItemValueResult curr in values)
            {
                try
                {
                    DateTime dt = new DateTime(year, month, day);

                    if (curr.Name == "TransmitterDate")
                    {
                        curr.Value = dt;
                    }

                    if (curr.Name == "TransmitterTime")
                    {
                        // Turns the raw count into seconds since midnight: a raw 1,600,000 gives
                        // 50 seconds, so the result is that date at 00:00:50.
                        seconds = seconds / 32000;
                        DateTime dateTime = new DateTime(year, month, day);
                        dateTime = dateTime.AddSeconds(seconds);
                        curr.Value = dateTime;
                    }
                }
                catch (Exception ex)
                {
                    log.Error("TransmitterDateTimeCommand.cs :: TransmitterDateTimeReadCommand : Read() - " + ex.Message);
                }
            }

            return status;
        }

        #endregion
    }

    #endregion

}
