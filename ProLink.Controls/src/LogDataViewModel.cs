/*
 * Holds one table row per logged variable, keyed by the Name column, so every lookup, add, remove
 * and update goes through Rows.Find on that key and does nothing for an unknown name. The grid
 * binds to the table's default view, so edits to the rows show up there without any further
 * notification.
 */
namespace ProLink.Controls
{
    using System.Data;

    /// <summary>
    /// The rows of the log session's data grid: one row per logged variable (keyed by its item name)
    /// with its label, last value, unit, minimum, maximum and average.
    /// </summary>
    public class LogDataViewModel
    {
        private readonly DataTable _Table = new DataTable("LogData");

        public LogDataViewModel()
        {
            DataColumn name = _Table.Columns.Add("Name", typeof(string));
            _Table.Columns.Add("VariableName", typeof(string));
            _Table.Columns.Add("Value", typeof(string));
            _Table.Columns.Add("Unit", typeof(string));
            _Table.Columns.Add("MinValue", typeof(string));
            _Table.Columns.Add("MaxValue", typeof(string));
            _Table.Columns.Add("Average", typeof(string));
            // Making Name the primary key is what lets Rows.Find work; adding a second row with
            // the same name would throw, which AddVariable avoids by checking first.
            _Table.PrimaryKey = new[] { name };
        }

        public DataView GetDataView()
        {
            return _Table.DefaultView;
        }

        public DataRow FindDataRow(string name)
        {
            return _Table.Rows.Find(name);
        }

        public void AddVariable(string name, string label)
        {
            if (FindDataRow(name) == null)
                _Table.Rows.Add(name, label, "", "", "", "", "");
        }

        public void RemoveVariable(string name)
        {
            DataRow row = FindDataRow(name);
            if (row != null)
                _Table.Rows.Remove(row);
        }

        public void UpdateLabel(string name, string label)
        {
            DataRow row = FindDataRow(name);
            if (row != null)
                row["VariableName"] = label;
        }

        public void UpdateData(string name, object value, string unit, string minValue, string maxValue, string average)
        {
            DataRow row = FindDataRow(name);
            if (row == null)
                return;
            // A null value shows as an empty cell rather than DBNull; any other value is stored as
            // its ToString text, e.g. 3.5 becomes "3.5".
            row["Value"] = value == null ? "" : value.ToString();
            row["Unit"] = unit;
            row["MinValue"] = minValue;
            row["MaxValue"] = maxValue;
            row["Average"] = average;
        }
    }
}
