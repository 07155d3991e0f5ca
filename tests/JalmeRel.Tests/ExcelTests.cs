/*
 * Writes workbooks with each of the library's Excel writers, then reads them back to check what
 * survives. An .xls report is checked through utilExcelReader and raw NPOI, and an .xlsx report
 * through utilExcelReaderX. A workbook is edited in place through utilExcelControl, and a CSV
 * export is checked line by line. Reads come back as strings, so the asserts compare the text
 * forms of numbers, dates, booleans and empty cells.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using JalmeRel.UtilityLayer;
using Xunit;

namespace JalmeRel.Tests
{
    public class ExcelTests
    {
        /// <summary>
        /// Each call makes a new folder named by a GUID, so tests never share or overwrite a file.
        /// </summary>
        static string NewPath(string Name) { return Path.Combine(Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString())).FullName, Name); }

        /// <summary>
        /// Row 2's name is DBNull, to check how readers show an empty cell; NameColumn changes the
        /// header so that a later write can be told from an earlier one.
        /// </summary>
        static DataTable Menu(string NameColumn = "Name")
        {
            DataTable dt = new DataTable("Menu");
            dt.Columns.Add("Id", typeof(int));
            dt.Columns.Add(NameColumn, typeof(string));
            dt.Rows.Add(1, "鐵板麵");
            dt.Rows.Add(2, DBNull.Value);
            return dt;
        }

        [Fact]
        public void XlsReportReadsBack()
        {
            string FilePath = NewPath("menu.xls");
            using (utilExcelReport Report = new utilExcelReport())
            {
                Report.WriteExcelTable("Menu", Menu());
                // A table with no columns or rows still yields a sheet, which reads back with one
                // row.
                Report.WriteExcelTable("Empty", new DataTable());
                utilExcelReport.MySheet Notes = Report.CreateSheet("Notes");
                Notes.GetCell(0, 0).SetCellValue(12.5);
                Notes.GetCell(0, 1).SetCellValue(new DateTime(2024, 1, 1));
                Notes.GetCell(0, 2).SetCellValue(true);
                utilExcelReport.MyCell Cell = Notes.GetCell(1, 2);
                Cell.SetCellValue("a\nb");
                Report.SetBoldweightFont(Cell);
                Notes.GetCell(1, 1).SetCellValue("c\nd");
                Assert.Equal(new[] { "12.5", "TRUE" }, new[] { Notes.GetCell(0, 0).GetCellValue(), Notes.GetCell(0, 2).GetCellValue() });
                Assert.Null(Report.GetSheet("Missing"));
                // A row with blank cells between its values, one of them a formula.
                utilExcelReport.MySheet Offset = Report.CreateSheet("Offset");
                Offset.GetCell(1, 1).SetCellValue("x");
                // The formula is set before the value, so the cell holds the formula with 12.5 as
                // its value; row 1 also leaves columns 0 and 2 blank.
                Offset.GetCell(1, 3).BaseCell.SetCellFormula("6*2+0.5");
                Offset.GetCell(1, 3).SetCellValue(12.5);
                Report.SaveAs(FilePath);
            }
            utilExcelReader Reader;
            // Opened while another program reads the file.
            using (new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                Reader = utilExcelReader.Open(FilePath);
            using (Reader)
            {
                Assert.Equal(new[] { "Menu", "Empty", "Notes", "Offset" }, Reader.SheetNames);
                DataTable dt = Reader.ReadExcelAsTable("Menu", true);
                // With a header row, the data starts at the second row; the number comes back as
                // "1" and the DBNull name as "".
                Assert.Equal(new object[] { "1", "鐵板麵", "2", "" }, new[] { dt.Rows[0][0], dt.Rows[0][1], dt.Rows[1][0], dt.Rows[1][1] });
                Assert.Equal(new object[] { "Id", "Name" }, Reader.ReadExcelAsTable("Menu", false).Rows[0].ItemArray);
                // Blank cells before and between values come back as "", and the formula cell
                // gives its value.
                Assert.Equal(new[] { "", "x", "", "12.5" }, Reader.GetRowStrings("Offset", 1));
                Assert.Equal(3, Reader.GetRowCount(0));
                Assert.Equal(new[] { "Id", "Name" }, Reader.GetRowStrings("Menu", 0));
                Assert.Equal("a\nb", Reader.GetCellString(2, 1, 2));
                // The date comes back as its day serial, 45292, not as formatted date text; the
                // boolean reads True here, unlike TRUE from GetCellValue above.
                Assert.Equal(new[] { "12.5", "45292", "True" }, Reader.GetRowStrings("Notes", 0));
                Assert.Equal("45292", Reader.GetCellString(2, 0, 1));
                Assert.Equal(1, Reader.GetRowCount("Empty"));
                // GetSheet gives null for an unknown name, but ReadExcelAsTable throws a
                // NullReferenceException for one.
                Assert.Throws<NullReferenceException>(() => Reader.ReadExcelAsTable("Missing", true));
            }
            // The saved file as a sample, while another program reads it.
            using (new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
            using (utilExcelReport Sample = new utilExcelReport(FilePath))
                Assert.Equal("12.5", Sample.GetSheet("Notes").GetCell(0, 0).GetCellValue());
            NPOI.SS.UserModel.ISheet Saved = new NPOI.HSSF.UserModel.HSSFWorkbook(File.OpenRead(FilePath)).GetSheet("Notes");
            // Only the cell whose text holds a line break got a wrapping style; the number cell
            // didn't.
            Assert.Equal((false, true), (Saved.GetRow(0).GetCell(0).CellStyle.WrapText, Saved.GetRow(1).GetCell(1).CellStyle.WrapText));
            Assert.NotEqual(Saved.Workbook.GetSheet("Menu").GetColumnWidth(0), Saved.Workbook.GetSheet("Menu").GetColumnWidth(1));
        }

        [Fact]
        public void XlsxReportReadsBackTypedCells()
        {
            string FilePath = NewPath("menu.xlsx");
            using (utilExcelReportX Report = new utilExcelReportX())
            {
                utilExcelReportX.MySheet Sheet = Report.CreateSheet("Prices");
                Sheet.GetCell(0, 0).SetCellValue("Price");
                Sheet.GetCell(0, 1).SetCellValue("Open");
                Sheet.GetCell(1, 0).BaseCell.SetCellFormula("25/2");
                Sheet.GetCell(1, 0).SetCellValue(12.5);
                Sheet.GetCell(1, 1).SetCellValue(true);
                Sheet.GetCell(1, 2).SetCellValue(new DateTime(2024, 1, 1));
                Report.SetCellBorder(Sheet.GetCell(1, 0));
                Report.WriteExcelTable("Menu", Menu());
                Report.SaveAs(FilePath);
            }
            utilExcelReaderX Reader;
            using (new FileStream(FilePath, FileMode.Open, FileAccess.Read, FileShare.Read))
                Reader = utilExcelReaderX.Open(FilePath);
            using (Reader)
            {
                // Prices was created first, so it is sheet 0; the table takes its two columns from
                // the header row, so row 1's date in column 2 is left out.
                DataTable Prices = Reader.ReadExcelAsTable(0, true);
                Assert.Equal(new object[] { "12.5", "True" }, Prices.Rows[0].ItemArray);
                Assert.Equal("Price", Reader.ReadExcelAsTable(0, false).Rows[0][0]);
                Assert.Equal("鐵板麵", Reader.GetCellString("Menu", 1, 1));
                Assert.Equal(new[] { "12.5", "True", "45292" }, Reader.GetRowStrings("Prices", 1));
                Assert.Equal("True", Reader.GetCellString(0, 1, 1));
                Assert.Equal(2, Reader.SheetCount);
            }
        }

        [Fact]
        public void ExcelControlWritesSavesAndOpens()
        {
            string FilePath = NewPath("control.xlsx");
            using (utilExcelControl Excel = utilExcelControl.CreateExcel())
            {
                Excel.WriteToSheet("Menu", Menu(), false, 2, 1);
                // The new workbook starts with one sheet, and the stub's Sheets.Add puts Menu
                // before the active sheet.
                Assert.Equal(new[] { "Menu", "Sheet1" }, Excel.GetSheetNames());
                Excel.SaveAs(FilePath);
            }
            using (utilExcelControl Excel = utilExcelControl.OpenExcel(FilePath))
            {
                Excel.WriteToSheet("Menu", Menu("Dish"), false, 2, 3);
                Excel.WriteToSheet("Menu", Menu("Dish"), false, 2, 1);
                Excel.Save();
            }
            using (utilExcelReaderX Reader = utilExcelReaderX.Open(FilePath))
            {
                // The write at column 3 put its Dish header into empty cells, while the write at
                // column 1 with false left the existing Name header in place.
                Assert.Equal(new[] { "Id", "Name", "Id", "Dish" }, Reader.GetRowStrings("Menu", 0));
                Assert.Equal("鐵板麵", Reader.GetCellString("Menu", 1, 3));
            }
            using (utilExcelControl Excel = utilExcelControl.OpenExcel(FilePath))
            {
                Excel.WriteToSheet("Menu", Menu("Dish"), true, 2, 1);
                Excel.WriteToSheet("Menu", Menu(), true, 1, 5);
                Excel.Save();
            }
            using (utilExcelReaderX Reader = utilExcelReaderX.Open(FilePath))
                Assert.Equal(new[] { "Id", "Dish", "Id", "Dish", "1", "鐵板麵" }, Reader.GetRowStrings("Menu", 0));
        }

        [Fact]
        public void CsvHasHeaderAndRows()
        {
            string FilePath = NewPath("menu.csv");
            using (utilCSVReport Csv = new utilCSVReport(FilePath))
            {
                DataTable Table = Menu();
                Table.Rows.Add(3, "Rice, \"fried\"");
                Csv.ExportTable(Table);
            }
            // The DBNull name gives an empty field, and a value holding a comma and quotes is
            // quoted, with its quotes doubled.
            Assert.Equal(new[] { "Id,Name", "1,鐵板麵", "2,", "3,\"Rice, \"\"fried\"\"\"" }, File.ReadAllLines(FilePath));
        }
    }
}
