// Stand-in for ExcelDataReader.DataSet, written for this program: AsDataSet reads every sheet of the workbook into a
// DataTable named after the sheet, with columns Column0, Column1, ... and one row per sheet row (no header row).
using System.Data;

namespace ExcelDataReader
{
    public static class ExcelDataReaderExtensions
    {
        public static DataSet AsDataSet(this IExcelDataReader self)
        {
            var result = new DataSet();
            self.Reset();
            do
            {
                var table = new DataTable(self.Name);
                for (int i = 0; i < self.FieldCount; i++)
                {
                    table.Columns.Add("Column" + i, typeof(object));
                }

                while (self.Read())
                {
                    var row = new object[self.FieldCount];
                    self.GetValues(row);
                    table.Rows.Add(row);
                }

                result.Tables.Add(table);
            } while (self.NextResult());

            return result;
        }
    }
}
