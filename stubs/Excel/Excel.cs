// Stand-in for Excel automation (Microsoft.Office.Interop.Excel), which needs Excel itself through
// COM. Only the members utilExcelControl calls are here; they hand on to NPOI, which opens, writes
// and saves the real .xls/.xlsx files. Indices start at 1, as in Excel.
using System.IO;
using NPOI.SS.UserModel;
using NPOI.XSSF.UserModel;

namespace Microsoft.Office.Interop.Excel
{
    public enum XlWBATemplate { xlWBATWorksheet = -4167 }

    public enum XlSaveAsAccessMode { xlNoChange = 1 }

    public class Application
    {
        public bool Visible { get; set; }
        public Workbooks Workbooks { get; } = new Workbooks();
        /// <summary>
        /// Quit does nothing in this stub, unlike Excel, where it closes the application.
        /// </summary>
        public void Quit() { }
    }

    public class Workbooks
    {
        /// <summary>
        /// Only Filename is used here; the read-only, password and other arguments are ignored,
        /// unlike Excel, which applies them.
        /// </summary>
        public Workbook Open(object Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad)
        {
            using (FileStream Stream = File.OpenRead((string)Filename))
                return new Workbook(WorkbookFactory.Create(Stream), (string)Filename);
        }

        /// <summary>
        /// A new workbook holds one sheet and is saved in the current format (.xlsx), as Excel does.
        /// </summary>
        public Workbook Add(object Template)
        {
            IWorkbook Book = new XSSFWorkbook();
            Book.CreateSheet();
            return new Workbook(Book, null);
        }
    }

    public class Workbook
    {
        private readonly IWorkbook Book;
        private string FullName;
        public Sheets Worksheets { get; }

        internal Workbook(IWorkbook Book, string FullName)
        {
            this.Book = Book;
            this.FullName = FullName;
            Worksheets = new Sheets(Book);
        }

        public void Save()
        {
            using (FileStream Stream = File.Create(FullName))
                Book.Write(Stream, false);
        }

        /// <summary>
        /// FileFormat is ignored here, and the NPOI workbook type decides the format, while Excel
        /// saves in the format that argument names.
        /// </summary>
        public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            FullName = Path.GetFullPath((string)Filename);
            Save();
        }

        /// <summary>
        /// SaveChanges is ignored and nothing is written, unlike Excel, which saves first when it
        /// is true.
        /// </summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            Book.Close();
        }
    }

    public class Sheets
    {
        private readonly IWorkbook Book;
        internal Sheets(IWorkbook Book) { this.Book = Book; }

        public int Count { get { return Book.NumberOfSheets; } }

        [System.Runtime.CompilerServices.IndexerName("Sheet")]
        public object this[object Index] { get { return get_Item(Index); } }

        public object get_Item(object Index)
        {
            return new Worksheet(Book, Book.GetSheetAt((int)Index - 1));
        }

        /// <summary>
        /// The new sheet goes before the active sheet.
        /// </summary>
        public object Add()
        {
            ISheet Sheet = Book.CreateSheet();
            Book.SetSheetOrder(Sheet.SheetName, Book.ActiveSheetIndex);
            return new Worksheet(Book, Sheet);
        }
    }

    public class Worksheet
    {
        private readonly IWorkbook Book;
        private readonly ISheet Sheet;

        internal Worksheet(IWorkbook Book, ISheet Sheet)
        {
            this.Book = Book;
            this.Sheet = Sheet;
            Cells = new Range(Sheet, 1, 1);
        }

        public string Name
        {
            get { return Sheet.SheetName; }
            set { Book.SetSheetName(Book.GetSheetIndex(Sheet), value); }
        }

        public Range Cells { get; }
    }

    public class Range
    {
        private readonly ISheet Sheet;
        private readonly int Row, Column;

        internal Range(ISheet Sheet, int Row, int Column)
        {
            this.Sheet = Sheet;
            this.Row = Row;
            this.Column = Column;
        }

        /// <summary>
        /// One cell of this range; setting it writes the value into the cell.
        /// </summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get { return new Range(Sheet, Row + (int)RowIndex - 1, Column + (int)ColumnIndex - 1); }
            // Every value is stored as text here, unlike Excel, which keeps numbers and dates as
            // numeric cells.
            set { GetCell(Row + (int)RowIndex - 1, Column + (int)ColumnIndex - 1, true).SetCellValue(System.Convert.ToString((object)value)); }
        }

        /// <summary>
        /// The cell's text as shown, "" for an empty cell.
        /// </summary>
        public object Text
        {
            get
            {
                ICell Cell = GetCell(Row, Column, false);
                return Cell == null ? "" : new DataFormatter().FormatCellValue(Cell);
            }
        }

        private ICell GetCell(int RowNumber, int ColumnNumber, bool Create)
        {
            IRow SheetRow = Sheet.GetRow(RowNumber - 1) ?? (Create ? Sheet.CreateRow(RowNumber - 1) : null);
            if (SheetRow == null) return null;
            return SheetRow.GetCell(ColumnNumber - 1) ?? (Create ? SheetRow.CreateCell(ColumnNumber - 1) : null);
        }
    }
}
