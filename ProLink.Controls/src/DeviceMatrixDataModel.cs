using System.Data;
using System.Linq;
using ProLink.Core.Client;

namespace ProLink.Controls
{
    public class DeviceMatrixDataModel {
        public DeviceMatrixDataModel() {
            // The four fixed columns always come first, and device columns are added after them.
            _MatrixDataTable = new DataTable();
            Initialize();
        }

        private void Initialize() {
            _MatrixDataTable.Columns.Add("Group");
            _MatrixDataTable.Columns.Add("GroupLabel");
            _MatrixDataTable.Columns.Add("Variable");
            _MatrixDataTable.Columns.Add("VariableLabel");
        }

        // *********************************************************************
        // Method: GetVariables
        // *********************************************************************
        public DataRowCollection GetVariables() {
            return _MatrixDataTable.Rows;
        }

        // *********************************************************************
        // Method: AddDevice
        // Description: Add a new device to the datatable
        // Parameters:
        //  device--  device to add to the matrix datatable
        // *********************************************************************
        public void AddDevice(ClientNDDADevice device) {
            // The column key is the device name followed by the UID text, for example "Meter" and
            // 12 give "Meter12". AddDevice and RemoveColumn must build it the same way.
            string columnName = device.DeviceName + device.Identity.UID.ToString();
            if (!_MatrixDataTable.Columns.Contains(columnName)) _MatrixDataTable.Columns.Add(columnName);
        }

        // *********************************************************************
        // Method: AddVariable
        // Description: Add a new variable to the datatable
        // Parameters:
        //  groupName--    The group name the variable belongs to
        //  groupLabel--   The localized group label
        //  itemName--     The variable name
        //  itemLabel--    The localized variable label
        // *********************************************************************
        public void AddVariable(string groupName, string groupLabel, string itemName, string itemLabel) {
            // Variable names are unique: a second add with the same name is ignored, even when its
            // group or labels differ.
            DataRow row = _MatrixDataTable.Select("Variable = '" + EscapeFilterValue(itemName) + "'").FirstOrDefault();
            if (row == null) _MatrixDataTable.Rows.Add(new object[] { groupName, groupLabel, itemName, itemLabel });
        }

        // *********************************************************************
        // Method: GetGroupName
        // Description: Get the group name for a given meter variable
        // Parameters:
        //  name--  meter variable to use to get the group name
        // *********************************************************************
        public string GetGroupName(string name) {
            DataRow row = _MatrixDataTable.Select("Variable = '" + EscapeFilterValue(name) + "'").FirstOrDefault();
            // Index 0 is the Group column, because of the order in which the columns are added in
            // Initialize.
            if (row != null) return row[0].ToString();
            return string.Empty;
        }

        // *********************************************************************
        // Method: AddGroup
        // Description: Add new group to the datatable
        // Parameters:
        //  groupName--    The group name the variable belongs to
        //  groupLabel--   The localized group label
        // *********************************************************************
        public void AddGroup(string groupName, string groupLabel) {
            // A group header row uses the "EMPTY" marker in the Variable column and leaves the
            // label null; more than one group can share that marker.
            _MatrixDataTable.Rows.Add(new object[] { groupName, groupLabel, "EMPTY" });
        }

        // *********************************************************************
        // Method: GetDataView
        // Description: Return DataView of the matrix datatable
        // *********************************************************************
        public DataView GetDataView() {
            return new DataView(_MatrixDataTable);
        }

        // *********************************************************************
        // Method: FindDataRow
        // Description: Search for specific datatable row
        // Parameters:
        //  name--    variable name to search for
        // *********************************************************************
        public DataRow FindDataRow(string name) {
            DataRow dataRow = _MatrixDataTable.Select("Variable = '" + EscapeFilterValue(name) + "'").FirstOrDefault();
            if (dataRow != null) return dataRow;
            return null;
        }

        // *********************************************************************
        // Method: RemoveColumn
        // Description: Remove a device column from the datatable
        // Parameters:
        //  device-- meter column to remove
        // *********************************************************************
        public void RemoveColumn(ClientNDDADevice device) {
            string columnName = device.DeviceName + device.Identity.UID.ToString();
            if (_MatrixDataTable.Columns.Contains(columnName))
                _MatrixDataTable.Columns.Remove(columnName);
        }

        // *********************************************************************
        // Method: RemoveRow
        // Description: Remove an item row from the datatable
        // Parameters:
        //  name-- name of item row to remove
        // *********************************************************************
        public void RemoveRow(string name) {
            DataRow row = FindDataRow(name);
            if (row != null) _MatrixDataTable.Rows.Remove(row);
        }

        // *********************************************************************
        // Method: DeleteTable
        // Description: Clear the matrix data tables
        // *********************************************************************
        public void DeleteTable() {
            if (_MatrixDataTable != null) {
                // Clear removes the rows but keeps all columns, device columns included.
                _MatrixDataTable.Clear();
            }
        }

        // *********************************************************************
        // Method: UpdateData
        // Description: Update a meter data element
        // Parameters:
        //  name--              variable name of to update
        //  deviceId--          device column header to find element to update
        //  value--             value of variable to set
        //  notApplicable--     not applicable value by default on matrix data
        // *********************************************************************
        public void UpdateData(string name, string deviceID, object value, string notApplicable) {
            // Only the first match is updated; with "EMPTY" there can be several group rows with
            // that name.
            DataRow[] rows = _MatrixDataTable.Select("Variable = '" + EscapeFilterValue(name) + "'");
            if (rows.Length != 0) {
                DataRow row = rows[0];
                // A null value is stored as the notApplicable text, so a cell is never left null
                // by this call.
                if (value == null) value = notApplicable;
                // deviceID must name an existing device column, otherwise DataRow throws.
                row[deviceID] = value;
            }
        }

        // *********************************************************************
        //  Method: Updatelabel
        //  Description: Update item label linked to matrix datatable when language changes
        // *********************************************************************
        public void Updatelabel(string name, string LocalizedLabel) {
            DataRow[] rows = _MatrixDataTable.Select("Variable = '" + EscapeFilterValue(name) + "'");
            if (rows.Length != 0) {
                DataRow row = rows[0];
                row["VariableLabel"] = LocalizedLabel;
            }
        }

        // *********************************************************************
        // Method: GetDataColumn
        // Description: Get specific datatable row meter column
        // Parameters:
        //  key--  meter column name to find
        // *********************************************************************
        public DataColumn GetDataColumn(string key) {
            // The indexer returns null when there is no column with this key.
            return _MatrixDataTable.Columns[key];
        }

        // *********************************************************************
        // Method: GetColumnIndex
        // Description: Get specific datatable column index by name
        // Parameters:
        //  name--  column name to find
        // *********************************************************************
        public int GetColumnIndex(string name) {
            // The count starts at -3 so that the first device column, which sits after four fixed
            // columns, gets index 1. For example, Group is -3 and the first device is 1. A name
            // that is not found returns the column count minus 3.
            int index = -3;
            foreach (DataColumn col in _MatrixDataTable.Columns) {
                if (col.ColumnName == name) return index;
                index++;
            }
            return index;
        }

        // *********************************************************************
        // Method: EscapeFilterValue
        // Description: Escape quotes in a value used inside a row filter literal
        // *********************************************************************
        private static string EscapeFilterValue(string value) {
            // Doubling a single quote keeps a name such as O'Neil inside the quoted filter
            // literal.
            return value == null ? null : value.Replace("'", "''");
        }

        private readonly DataTable _MatrixDataTable;
    }
}
