/*
 * Automates a hidden Excel instance through COM interop to fill worksheets from DataTables and
 * save the workbook. Either factory runs the constructor, which starts Excel, then opens the given
 * file or adds a new one-sheet workbook, and holds its first sheet. WriteToSheet finds or adds a
 * sheet by name and makes it the current one; Save or SaveAs then write the workbook. Dispose must
 * be called last: it closes the workbook, quits Excel and releases each COM object.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
namespace JalmeRel.UtilityLayer
{
    public class utilExcelControl : IDisposable
    {
        private Microsoft.Office.Interop.Excel.Application ExcelApp;
        private Microsoft.Office.Interop.Excel.Workbook wBook;
        private Microsoft.Office.Interop.Excel.Worksheet wSheet;
        private Microsoft.Office.Interop.Excel.Range wRange;

        public static utilExcelControl CreateExcel()
        {
            // A null path tells the constructor to add a new workbook instead of opening one.
            return new utilExcelControl(null);
        }
        public static utilExcelControl OpenExcel(string ExcelFilePath)
        {
            return new utilExcelControl(ExcelFilePath);
        }
        string FilePath = null;
        /// <summary>
        /// Passed for the optional interop arguments so Excel uses its own defaults.
        /// </summary>
        object Missing = System.Type.Missing;
        internal utilExcelControl(string FilePath)
        {
            this.FilePath = FilePath;
            ExcelApp = new Microsoft.Office.Interop.Excel.Application();
            ExcelApp.Visible = false;
            if (this.FilePath != null)
            {
                wBook = ExcelApp.Workbooks.Open(this.FilePath, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, Missing, System.Type.Missing, System.Type.Missing);
                wSheet = (Microsoft.Office.Interop.Excel.Worksheet)wBook.Worksheets.get_Item(1);
            }
            else
            {
                wBook = ExcelApp.Workbooks.Add(Microsoft.Office.Interop.Excel.XlWBATemplate.xlWBATWorksheet);
                wSheet = (Microsoft.Office.Interop.Excel.Worksheet)wBook.Worksheets.get_Item(1);
                wSheet.Name = "Sheet1";
            }
        }

        /// <summary>
        /// Returns the sheet names in workbook order. Excel's collection starts at 1, hence i + 1.
        /// </summary>
        public string[] GetSheetNames()
        {
            string[] Names = null;
            if (wBook != null)
            {
                Names = new string[wBook.Worksheets.Count];
                for (int i = 0; i < wBook.Worksheets.Count; i++)
                    Names[i] = ((Microsoft.Office.Interop.Excel.Worksheet)wBook.Worksheets[i + 1]).Name;
            }
            return Names;
        }

        /// <summary>
        /// Rows and columns are 1-based Excel positions. Data row i, column j goes to cell
        /// (StartRowIndex + i, StartColumnIndex + j), so a start of (3, 2) puts the headers on row
        /// 2 and the first value at row 3, column 2.
        /// </summary>
        public void WriteToSheet(string SheetName, DataTable WriteTable, bool ChangeHeaderText, int StartRowIndex, int StartColumnIndex)
        {
            wSheet = GetSheet(SheetName);
            if (wSheet == null) wSheet = CreateSheet(SheetName);
            // Headers go in the row above the data, so they are written only when such a row
            // exists. An existing header is replaced only if it differs and either replacing was
            // asked for or the cell is empty.
            if (StartRowIndex > 1)
            {
                for (int j = 0; j < WriteTable.Columns.Count; j++)
                {
                    string HeaderText = WriteTable.Columns[j].ColumnName;
                    wRange = wSheet.Cells[StartRowIndex - 1, StartColumnIndex + j];
                    string CellText = wSheet.Cells[StartRowIndex - 1, StartColumnIndex + j].Text.ToString(); 
                    if (CellText != HeaderText)
                        if (ChangeHeaderText || CellText == "") 
                            wSheet.Cells[StartRowIndex - 1, StartColumnIndex + j] = HeaderText;
                }
            }
            for (int i = 0; i < WriteTable.Rows.Count; i++)
            {
                for (int j = 0; j < WriteTable.Columns.Count; j++)
                {
                    // Every value is written as its string, so a DBNull becomes empty cell text.
                    wSheet.Cells[StartRowIndex + i, StartColumnIndex + j] = WriteTable.Rows[i][j].ToString(); 
                }
            }
        }
        private Microsoft.Office.Interop.Excel.Worksheet CreateSheet(string SheetName)
        {
            Microsoft.Office.Interop.Excel.Worksheet NewSheet = (Microsoft.Office.Interop.Excel.Worksheet)wBook.Worksheets.Add();
            NewSheet.Name = SheetName;
            return NewSheet;
        }
        /// <summary>
        /// Returns null when no sheet name matches exactly, with case counted.
        /// </summary>
        private Microsoft.Office.Interop.Excel.Worksheet GetSheet(string SheetName)
        {
            Microsoft.Office.Interop.Excel.Worksheet Found = null;
            if (wBook != null)
            {
                for (int i = 0; i < wBook.Worksheets.Count; i++)
                {
                    Microsoft.Office.Interop.Excel.Worksheet s = (Microsoft.Office.Interop.Excel.Worksheet)wBook.Worksheets[i + 1];
                    if (s.Name == SheetName)
                    {
                        Found = s;
                        break;
                    }
                }
            }
            return Found;
        }

        public void Save()
        {
            wBook.Save();
        }

        public void SaveAs(string FileName)
        {
            wBook.SaveAs(FileName, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, Microsoft.Office.Interop.Excel.XlSaveAsAccessMode.xlNoChange, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing, System.Type.Missing);
        }
        /// <summary>
        /// Releases the sheet, then closes and releases the workbook, then quits and releases
        /// Excel. The forced collection and finalizer wait then clear any remaining runtime
        /// wrappers.
        /// </summary>
        public void Dispose()
        {
            NAR(wSheet);  // 释放指定的Excel对象实例
            wBook.Close(System.Type.Missing, System.Type.Missing, System.Type.Missing);	// 关闭工作薄
            NAR(wBook);   // 释放指定的Excel对象实例
            ExcelApp.Quit();	// 关闭Excel对象
            NAR(ExcelApp);	// 释放指定的Excel对象实例
            GC.Collect();	// 垃圾回收
            GC.WaitForPendingFinalizers();
        }
        /// <summary>
        /// Errors from the release are swallowed, so one failed release does not stop the rest of
        /// Dispose.
        /// </summary>
        void NAR(object o)
        {
            try
            {
                Marshal.ReleaseComObject(o);
            }
            catch{}
            finally
            {
                o = null;
            }
        }
    }
}
