/*
 * Shows date values for an item. A DateTime shows its date part; any other value is read as a
 * number of seconds after the fixed epoch in the code and formatted with the definition's
 * FormatString. BindableDateTimeDataItem repeats the same rules.
 */
using System;

using NLog;

namespace ProLink.Core.Client
{
    public class DateDataItem : DataItem
    {
        private readonly string _Format;

        private readonly Logger log = LogManager.GetCurrentClassLogger();

        public DateDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition,device,stringProvider)
        {
            _Format = dataItemDefinition.FormatString;
        }

        /// <summary>
        /// A DateTime prints through DateTime.ToString with the time at midnight. Otherwise 86400
        /// gives one day after the epoch. Zero, null (Convert turns it into 0) and 0.4
        /// (Convert.ToInt32 rounds it to 0) all show None. An empty format gives empty text, and
        /// non-numeric values throw, are logged and give empty text.
        /// </summary>
        public override string GetFormatedText()
        {
            try
            {
                if (Value is DateTime)
                {
                    var date = Convert.ToDateTime(Value);
                    return date.Date.ToString();
                }

                var timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(Value));
                if (Convert.ToInt32(Value) == 0)
                {
                    return "None";
                }

                var time = new DateTime(1996, 1, 1) + timeSpan;
                return String.IsNullOrEmpty(_Format) == false ? String.Format(@_Format, time) : "";
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            return "";
        }
    }

    /// <summary>
    /// Formats exactly like DateDataItem, but its logger is static and shared by all instances.
    /// </summary>
    public class BindableDateTimeDataItem : DataItem
    {
        private readonly string _Format;

        #region Constructors

        public BindableDateTimeDataItem(DataItemDefinition dataItemDefinition, ClientNDDADevice device, IResourceProvider stringProvider)
            : base(dataItemDefinition, device, stringProvider)
        {
            _Format = dataItemDefinition.FormatString;
        }
        #endregion
        public override string GetFormatedText()
        {
            try
            {
                if (Value is DateTime)
                {
                    var date = Convert.ToDateTime(Value);
                    return date.Date.ToString();
                }

                var timeSpan = TimeSpan.FromSeconds(Convert.ToDouble(Value));
                if (Convert.ToInt32(Value) == 0)
                {
                    return "None";
                }

                var time = new DateTime(1996, 1, 1) + timeSpan;
                return String.IsNullOrEmpty(_Format) == false ? String.Format(@_Format, time) : "";
            }
            catch (Exception ex)
            {
                log.Error(ex.Message);
            }
            return "";
        }

        private static readonly Logger log = LogManager.GetCurrentClassLogger();
    }
}
