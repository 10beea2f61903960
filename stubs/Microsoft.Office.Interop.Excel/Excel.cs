// Stand-in for Microsoft.Office.Interop.Excel, written for this program: Application, Workbooks, Workbook, Worksheet and Range over ExcelDataReader (read only; no Excel process).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using ExcelDataReader;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>Excel itself: its open workbooks.</summary>
    public interface Application
    {
        bool Visible { get; set; }
        Workbooks Workbooks { get; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>Closes what is still open; there is no Excel process to end.</summary>
        public void Quit()
        {
            Workbooks.CloseAll();
        }
    }

    public class Workbooks
    {
        private readonly List<Workbook> _Open = new List<Workbook>();

        /// <summary>Reads the workbook's sheets (.xlsx or .xls); the other arguments of Excel's Open are not needed here.</summary>
        public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword,
            object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter,
            object AddToMru, object Local, object CorruptLoad)
        {
            Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
            var sheets = new Dictionary<string, Worksheet>(StringComparer.OrdinalIgnoreCase);
            using (var stream = File.Open(Filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = ExcelReaderFactory.CreateReader(stream))
            {
                do
                {
                    var rows = new List<object[]>();
                    while (reader.Read())
                    {
                        var row = new object[reader.FieldCount];
                        for (int i = 0; i < row.Length; i++)
                            row[i] = reader.GetValue(i);
                        rows.Add(row);
                    }
                    sheets[reader.Name] = new Worksheet(rows);
                } while (reader.NextResult());
            }
            var workbook = new Workbook(sheets);
            _Open.Add(workbook);
            return workbook;
        }

        internal void CloseAll() => _Open.Clear();
    }

    public class Workbook
    {
        internal Workbook(Dictionary<string, Worksheet> sheets)
        {
            Sheets = new Sheets(sheets);
        }

        public Sheets Sheets { get; }

        /// <summary>Closes the workbook; it was read only, so nothing is saved.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook) { }
    }

    public class Sheets
    {
        private readonly Dictionary<string, Worksheet> _Sheets;

        internal Sheets(Dictionary<string, Worksheet> sheets)
        {
            _Sheets = sheets;
        }

        /// <summary>The sheet of that name (as Excel, typed object; cast it to Worksheet).</summary>
        public object this[object index] => _Sheets.TryGetValue(Convert.ToString(index), out var sheet) ? sheet : null;
    }

    public class Worksheet
    {
        private readonly List<object[]> _Rows;

        internal Worksheet(List<object[]> rows)
        {
            _Rows = rows;
        }

        /// <summary>The cells from A1 to the last used row and column.</summary>
        public Range UsedRange
        {
            get
            {
                int columns = 0;
                foreach (var row in _Rows)
                    columns = Math.Max(columns, row.Length);
                // Cell values as Excel's Value2 gives them: 1-based, dates as OLE numbers.
                var values = (object[,])Array.CreateInstance(typeof(object), new[] { _Rows.Count, columns }, new[] { 1, 1 });
                for (int r = 0; r < _Rows.Count; r++)
                    for (int c = 0; c < _Rows[r].Length; c++)
                        values[r + 1, c + 1] = _Rows[r][c] is DateTime date ? date.ToOADate() : _Rows[r][c];
                return new Range(values);
            }
        }
    }

    /// <summary>A block of cells.</summary>
    public class Range
    {
        internal Range(object[,] values)
        {
            Value2 = values;
        }

        /// <summary>The cell values, 1-based by row and column.</summary>
        public object[,] Value2 { get; }

        /// <summary>The same cells, counted by rows.</summary>
        public Range Rows => new Range(Value2) { CountsColumns = false };

        /// <summary>The same cells, counted by columns.</summary>
        public Range Columns => new Range(Value2) { CountsColumns = true };

        private bool? CountsColumns { get; set; }

        /// <summary>Rows (for Rows), columns (for Columns) or cells.</summary>
        public int Count => CountsColumns == null ? Value2.Length : Value2.GetLength(CountsColumns.Value ? 1 : 0);
    }
}
