// Stand-in for Excel automation (no Excel automation assembly is served, COM does not run here).
// It does the work on the workbook file itself through NPOI: Open reads the file, Cells[row, col]
// sets cells (1-based), Save and SaveAs write the file back. Only the members the callers use.
using System;
using System.Collections.Generic;
using System.IO;
using NPOI.SS.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public class Application
    {
        public bool Visible { get; set; }
        public bool UserControl { get; set; }
        public bool DisplayAlerts { get; set; }
        public bool ScreenUpdating { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();

        // Closes what is still open without saving, as Excel does with alerts off.
        public void Quit()
        {
            foreach (Workbook book in Workbooks.Opened.ToArray())
                book.Close();
        }
    }

    public class Workbooks
    {
        internal readonly List<Workbook> Opened = new List<Workbook>();

        // The further arguments (read-only flag, password, ...) are passed as Missing and ignored.
        public Workbook Open(string filename, params object[] options)
        {
            return Add(new Workbook(this, Workbook.Load(filename), filename));
        }

        // A new unsaved workbook with the template's content; it gets a file by SaveAs.
        public Workbook Add(object template)
        {
            return Add(new Workbook(this, Workbook.Load((string)template), null));
        }

        private Workbook Add(Workbook book)
        {
            Opened.Add(book);
            return book;
        }
    }

    public class Workbook
    {
        private readonly Workbooks owner;
        private readonly IWorkbook book;
        private string path;

        internal Workbook(Workbooks owner, IWorkbook book, string path)
        {
            this.owner = owner;
            this.book = book;
            this.path = path;
            Worksheets = new Sheets(book);
        }

        internal static IWorkbook Load(string filename)
        {
            using (var stream = new MemoryStream(File.ReadAllBytes(filename)))
                return WorkbookFactory.Create(stream);
        }

        public Sheets Worksheets { get; }
        public Sheets Sheets { get { return Worksheets; } }

        public void Save()
        {
            using (var stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                book.Write(stream);
        }

        // Only the file name is used; the format stays that of the opened workbook.
        public void SaveAs(object filename, params object[] options)
        {
            path = (string)filename;
            Save();
        }

        // Closes without saving; the callers save before they close.
        public void Close(params object[] options)
        {
            owner.Opened.Remove(this);
            book.Close();
        }
    }

    public class Sheets
    {
        private readonly IWorkbook book;

        internal Sheets(IWorkbook book) { this.book = book; }

        // 1-based, like Excel.
        public Worksheet this[int index]
        {
            get { return new Worksheet(book.GetSheetAt(index - 1)); }
        }
    }

    public class Worksheet
    {
        internal Worksheet(ISheet sheet) { Cells = new Range(sheet); }

        public Range Cells { get; }
    }

    public class Range
    {
        private readonly ISheet sheet;

        internal Range(ISheet sheet) { this.sheet = sheet; }

        // Cells[row, column] = value, both 1-based (int or long). The callers write strings, which
        // are stored as text; null clears the cell.
        public object this[object row, object column]
        {
            set
            {
                int rowIndex = Convert.ToInt32(row) - 1;
                IRow r = sheet.GetRow(rowIndex) ?? sheet.CreateRow(rowIndex);
                ICell cell = r.GetCell(Convert.ToInt32(column) - 1) ?? r.CreateCell(Convert.ToInt32(column) - 1);
                if (value == null)
                    cell.SetBlank();
                else
                    cell.SetCellValue(value.ToString());
            }
        }
    }
}
