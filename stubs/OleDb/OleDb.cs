// Stand-in for System.Data.OleDb with the ACE provider on Excel files: Mono's OleDbConnection.Open
// throws NotImplementedException and the provider is Windows-only. Compiled into each part that
// reads a workbook, it takes the place of System.Data's types (warning CS0436). It reads the file
// named by "Data Source=" through NPOI and fills "select * from [name$]" from the sheet of that
// name: the first row gives the column names, numbers come as double, text as string, booleans as
// bool, dates as DateTime, empty cells as DBNull, and a column holding several types as strings.
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace System.Data.OleDb
{
    public class OleDbConnection
    {
        private readonly string connectionString;

        public OleDbConnection(string connectionString)
        {
            this.connectionString = connectionString;
        }

        internal IWorkbook Workbook { get; private set; }

        public void Open()
        {
            string source = null;
            foreach (string part in connectionString.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq > 0 && part.Substring(0, eq).Trim().Equals("Data Source", StringComparison.OrdinalIgnoreCase))
                    source = part.Substring(eq + 1).Trim();
            }
            using (var stream = new MemoryStream(File.ReadAllBytes(source)))
                Workbook = WorkbookFactory.Create(stream);
        }

        public void Close()
        {
            Workbook?.Close();
            Workbook = null;
        }
    }

    public class OleDbDataAdapter
    {
        private readonly string selectCommandText;
        private readonly OleDbConnection connection;

        public OleDbDataAdapter(string selectCommandText, OleDbConnection selectConnection)
        {
            this.selectCommandText = selectCommandText;
            connection = selectConnection;
        }

        // Reads the sheet named between '[' and '$' (any case) into a new table srcTable of dataSet.
        public int Fill(DataSet dataSet, string srcTable)
        {
            int start = selectCommandText.IndexOf('[') + 1;
            string name = selectCommandText.Substring(start, selectCommandText.IndexOf('$', start) - start);
            ISheet sheet = null;
            for (int i = 0; i < connection.Workbook.NumberOfSheets; i++)
                if (connection.Workbook.GetSheetName(i).Equals(name, StringComparison.OrdinalIgnoreCase))
                    sheet = connection.Workbook.GetSheetAt(i);
            if (sheet == null)
                throw new InvalidOperationException("The workbook has no sheet named '" + name + "'.");

            // Values by row, up to the last row and column that hold a value.
            var rows = new List<object[]>();
            int width = 0;
            for (int r = sheet.FirstRowNum; r <= sheet.LastRowNum; r++)
            {
                IRow row = sheet.GetRow(r);
                var values = new object[row == null ? 0 : Math.Max((int)row.LastCellNum, 0)];
                for (int c = 0; c < values.Length; c++)
                {
                    values[c] = CellValue(row.GetCell(c));
                    if (values[c] != DBNull.Value)
                        width = Math.Max(width, c + 1);
                }
                rows.Add(values);
            }
            while (rows.Count > 0 && Array.TrueForAll(rows[rows.Count - 1], v => v == DBNull.Value))
                rows.RemoveAt(rows.Count - 1);

            DataTable table = dataSet.Tables.Add(srcTable);
            object[] header = rows.Count > 0 ? rows[0] : new object[0];
            for (int c = 0; c < Math.Max(width, 1); c++)
            {
                string columnName = c < header.Length && header[c] != DBNull.Value ? Convert.ToString(header[c]) : "F" + (c + 1);
                if (table.Columns.Contains(columnName))
                    columnName = "F" + (c + 1);
                Type type = null;
                for (int r = 1; r < rows.Count; r++)
                    if (c < rows[r].Length && rows[r][c] != DBNull.Value)
                        type = type == null || type == rows[r][c].GetType() ? rows[r][c].GetType() : typeof(string);
                table.Columns.Add(columnName, type ?? typeof(string));
            }
            for (int r = 1; r < rows.Count; r++)
            {
                DataRow dataRow = table.NewRow();
                for (int c = 0; c < rows[r].Length && c < table.Columns.Count; c++)
                    dataRow[c] = table.Columns[c].DataType == typeof(string) && rows[r][c] != DBNull.Value ? Convert.ToString(rows[r][c]) : rows[r][c];
                table.Rows.Add(dataRow);
            }
            return table.Rows.Count;
        }

        private static object CellValue(ICell cell)
        {
            if (cell == null)
                return DBNull.Value;
            CellType type = cell.CellType == CellType.Formula ? cell.CachedFormulaResultType : cell.CellType;
            switch (type)
            {
                case CellType.Numeric:
                    if (DateUtil.IsCellDateFormatted(cell))
                        return cell.DateCellValue;
                    return cell.NumericCellValue;
                case CellType.String:
                    return cell.StringCellValue == "" ? (object)DBNull.Value : cell.StringCellValue;
                case CellType.Boolean:
                    return cell.BooleanCellValue;
                default:
                    return DBNull.Value;
            }
        }
    }
}
