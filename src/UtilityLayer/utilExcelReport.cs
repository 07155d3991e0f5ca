using System;
using System.Windows;
using NPOI.HSSF.UserModel;
using NPOI.HSSF.Util;
using NPOI.SS.UserModel;
using System.Data;

using System.IO;
using NPOI.SS.Util;

namespace JalmeRel.UtilityLayer
{
    /// <summary>
    /// 報表的操作動作，請在 using(var report = new utilExcelReport()) { ... } 使用
    /// </summary>
    public class utilExcelReport : System.IDisposable
    {
        public void Dispose()
        {
            // Dropping the reference and forcing a collection is the only cleanup; HSSFWorkbook
            // holds no unmanaged handle here.
            workbook = null;

            //關閉excel最後記得要清除excel物件占用之記憶體
            GC.Collect();
        }

        /// <summary>
        /// 報表
        /// </summary>
        private HSSFWorkbook workbook = null;
        
        /// <summary>
        /// 四周框線
        /// </summary>
        private ICellStyle BoxBorderStyle = null;

        /// <summary>
        /// 粗體
        /// </summary>
        private ICellStyle BoldweightStyle = null;

        /// <summary>
        /// 自動換行
        /// </summary>
        private ICellStyle WrapTextStyle = null;
        
        public utilExcelReport()
        {
            workbook = new HSSFWorkbook();
            Init();
        }

        public utilExcelReport(string SamplePath)
        {
            // The sample file is read fully and then closed; later saves never overwrite it unless
            // the same path is given.
            using (FileStream SampleStream = new FileStream(SamplePath, FileMode.Open, FileAccess.Read))
                workbook = new HSSFWorkbook(SampleStream);
            Init();
        }

        private void Init()
        {
            IFont BoldweightFont = workbook.CreateFont();
            // 700 is the standard bold weight; 400 is normal.
            BoldweightFont.Boldweight = (short)FontBoldWeight.Bold;
            BoldweightStyle = workbook.CreateCellStyle();
            BoldweightStyle.SetFont(BoldweightFont);

            // Both styles are shared by every cell that uses them, so changing one restyles all
            // those cells.
            BoxBorderStyle = workbook.CreateCellStyle();
            BoxBorderStyle.BorderTop = BorderStyle.Thin;
            BoxBorderStyle.BorderBottom = BorderStyle.Thin;
            BoxBorderStyle.BorderLeft = BorderStyle.Thin;
            BoxBorderStyle.BorderRight = BorderStyle.Thin;
        }

        #region 支援類別
        /// <summary>
        /// 頁簽
        /// </summary>
        public class MySheet
        {
            /// <summary>
            /// A null sheet (for example an unknown name) yields null instead of a wrapper around
            /// null.
            /// </summary>
            internal static MySheet Create(ISheet _sheet, utilExcelReport _Parent)
            {
                if (_sheet != null)
                {
                    return new MySheet(_sheet, _Parent);
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// 頁簽名稱
            /// </summary>
            public string SheetName
            {
                get
                {
                    return BaseSheet.SheetName;
                }
            }

            /// <summary>
            /// 基礎的頁簽物件
            /// </summary>
            private ISheet BaseSheet = null;
            private utilExcelReport Parent = null;

            /// <param name="_sheet">基礎的頁簽物件</param>
            /// <param name="_Parent">所屬報表</param>
            public MySheet(ISheet _sheet, utilExcelReport _Parent)
            {
                BaseSheet = _sheet;
                Parent = _Parent;
            }

            /// <summary>
            /// 取得 Cell 物件
            /// </summary>
            /// <param name="rownum">列</param>
            /// <param name="cellnum">欄</param>
            public MyCell GetCell(int rownum, int cellnum)
            {
                IRow row = BaseSheet.GetRow(rownum);
                // Rows and cells are created on demand, so reading a cell that does not exist also
                // adds it to the sheet.
                if (row == null) row = BaseSheet.CreateRow(rownum);

                ICell cell = row.GetCell(cellnum);
                if (cell == null) cell = row.CreateCell(cellnum);
                
                return new MyCell(cell, Parent);
            }

            /// <summary>
            /// 自動調整指定的寬度
            /// </summary>
            /// <param name="cellindex">欄</param>
            public void AutoSizeColumn(short cellindex)
            {
                BaseSheet.AutoSizeColumn(cellindex);
            }
        }

        /// <summary>
        /// 格子，指定列，欄的那一塊
        /// </summary>
        public class MyCell
        {
            /// <summary>
            /// 基礎的 Cell 物件
            /// </summary>
            public ICell BaseCell = null;
            protected utilExcelReport parentWorkbook = null;

            public MyCell(ICell _cell, utilExcelReport _parentWorkbook)
            {
                BaseCell = _cell;
                parentWorkbook = _parentWorkbook;
            }

            /// <summary>
            /// 設定內容
            /// </summary>
            /// <param name="value">內容</param>
            public void SetCellValue(string value)
            {
                this.BaseCell.SetCellValue(value);
                // A value containing a newline only shows as several lines when wrap text is on,
                // so it is turned on here.
                if (value != null && value.Contains("\n"))
                    parentWorkbook.SetWrapTextStyle(this);
            }

            /// <summary>
            /// 設定內容
            /// </summary>
            /// <param name="value">內容</param>
            public void SetCellValue(bool value)
            {
                this.BaseCell.SetCellValue(value);
            }

            /// <summary>
            /// 設定內容
            /// </summary>
            /// <param name="value">內容</param>
            public void SetCellValue(double value)
            {
                this.BaseCell.SetCellValue(value);
            }

            /// <summary>
            /// 設定內容
            /// </summary>
            /// <param name="value">內容</param>
            public void SetCellValue(DateTime value)
            {
                this.BaseCell.SetCellValue(value);
            }


            /// <summary>
            /// 取得內容
            /// </summary>
            public string GetCellValue()
            {
                // Numeric, boolean and date cells give their text as Excel shows it.
                return new DataFormatter().FormatCellValue(this.BaseCell);
            }
        }
        #endregion


        /// <summary>
        /// 建立一個新的 sheet
        /// </summary>
        public MySheet CreateSheet()
        {
            return MySheet.Create(workbook.CreateSheet(), this);
        }

        /// <summary>
        /// 建立一個新的 sheet
        /// </summary>
        /// <param name="SheetName">sheet名稱</param>
        public MySheet CreateSheet(string SheetName)
        {
            return MySheet.Create(workbook.CreateSheet(SheetName), this);
        }

        /// <summary>
        /// 以索引位置選取 sheet
        /// </summary>
        /// <param name="index">sheet索引位置</param>
        public MySheet GetSheet(int index)
        {
            return MySheet.Create(workbook.GetSheetAt(index), this);
        }

        /// <summary>
        /// 依名稱選取 sheet
        /// </summary>
        /// <param name="SheetName">sheet名稱</param>
        public MySheet GetSheet(string SheetName)
        {
            return MySheet.Create(workbook.GetSheet(SheetName), this);
        }

        /// <summary>
        /// 寫入表格資料
        /// </summary>
        /// <param name="SheetName">sheet名稱</param>
        /// <param name="table">DataTable</param>
        public void WriteExcelTable(string SheetName, DataTable table)
        {
            ISheet sheet = workbook.GetSheet(SheetName);
            // An existing sheet with this name is written over in place; rows beyond the table
            // keep their old contents.
            if (sheet == null) sheet = workbook.CreateSheet(SheetName);

            if (sheet != null) WriteExcelTable(MySheet.Create(sheet, this), table);
        }

        /// <summary>
        /// 寫入表格資料
        /// </summary>
        /// <param name="sheet">頁簽</param>
        /// <param name="table">DataTable</param>
        public void WriteExcelTable(MySheet sheet, DataTable table)
        {
            // The header row is written even when the table has no rows.
            for (int ColumnCount = 0; ColumnCount < table.Columns.Count; ColumnCount++)
                //填入表格欄位
                sheet.GetCell(0, ColumnCount).SetCellValue(table.Columns[ColumnCount].ColumnName);
            for (int RowCount = 0; RowCount < table.Rows.Count; RowCount++)
            {
                for (int ColumnCount = 0; ColumnCount < table.Columns.Count; ColumnCount++)
                {
                    DataRow MyRow = table.Rows[RowCount];
                    // Data starts at row 1 because row 0 holds the column names; DBNull and null
                    // become "".
                    sheet.GetCell(RowCount + 1, ColumnCount).SetCellValue(ParentSys.ToString(MyRow[ColumnCount], ""));
                }
            }
            // The widths are fitted once the header and data are in.
            for (int ColumnCount = 0; ColumnCount < table.Columns.Count; ColumnCount++)
                sheet.AutoSizeColumn((short)ColumnCount);
        }

        /// <summary>
        /// 輸出串流
        /// </summary>
        /// <param name="stream">串流</param>
        public void WriteStream(Stream stream)
        {
            workbook.Write(stream);
        }

        /// <summary>
        /// 設定粗體
        /// </summary>
        /// <param name="cell">cell物件</param>
        public void SetBoldweightFont(MyCell cell)
        {
            cell.BaseCell.CellStyle = BoldweightStyle;
        }

        /// <summary>
        /// 設定自動換行
        /// </summary>
        /// <param name="cell">cell物件</param>
        public void SetWrapTextStyle(MyCell cell)
        {
            // Cells without their own style share the workbook default (XF 15 in an .xls); they take
            // one wrap style, made on first use, so the default is left as it is.
            if (cell.BaseCell.CellStyle.Index == 15)
                cell.BaseCell.CellStyle = WrapTextStyle ?? (WrapTextStyle = workbook.CreateCellStyle());
            // If the cell uses BoxBorderStyle or BoldweightStyle, this turns on wrapping for every
            // cell that shares that style.
            cell.BaseCell.CellStyle.WrapText = true;
        }

        /// <summary>
        /// 設定四周框線
        /// </summary>
        /// <param name="cell">cell物件</param>
        public void SetCellBorder(MyCell cell)
        {
            cell.BaseCell.CellStyle = BoxBorderStyle;
        }

        /// <summary>
        /// 輸出該份表格
        /// </summary>
        /// <param name="FilePath">檔案路徑</param>
        public void SaveAs(string FilePath)
        {
            // FileMode.Create overwrites an existing file; the stream is closed even if Write throws.
            using (FileStream MyFileStream = new FileStream(FilePath, FileMode.Create))
                workbook.Write(MyFileStream);
        }
    }
}
